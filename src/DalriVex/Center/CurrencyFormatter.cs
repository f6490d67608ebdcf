/*
 * Maps ISO currency codes to .NET cultures and formats amounts with them. The constructor splits
 * the tab-separated table in culturesText into rows, builds a CultureInfo from each row's second
 * column and stores it under the first column's code. FormatCurrency then looks the code up and
 * uses that culture's currency format, or falls back to the plain number followed by the code. The
 * table is read only once, in the constructor, so each instance has its own dictionary and later
 * changes to culturesText don't affect it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DalriVex.Center
{
    // Для удобства, тут описаны все культуры и валюты.
    public class CurrencyFormatter
    {
        //from: https://en.wikipedia.org/wiki/Currency_symbol
        //from: https://ru.wikipedia.org/wiki/Перечень_валют_мира_стран_мира
        private Dictionary<string, CultureInfo> cultures;
        /// <summary>
        /// Each row holds tab-separated columns: currency code, culture name, English currency
        /// name, the countries that use it, and a Russian language and country label. Rows end in
        /// "\r\n". Only the first two columns are read, so the other columns are free text and may
        /// hold spaces or commas. Several codes appear on more than one row, such as AFN, NGN, PKR
        /// and UZS; for these, the first row whose culture loads is the one used.
        /// </summary>
        public string culturesText =
"AED	ar-AE	United Arab Emirates dirham	" +
" United Arab Emirates	Арабский (ОАЭ)\r\n" +
"AFN	prs-AF	Afghan afghani	Afghanistan	" +
"Дари(Афганистан)\r\n" +
"AFN	ps-AF	Afghan afghani	Afghanistan	" +
"Пушту(Афганистан)\r\n" +
"ALL	sq-AL	Albanian lek	Albania	" +
"Албанский(Албания)\r\n" +
"AMD	hy-AM	Armenian dram	Armenia	" +
"Армянский(Армения)\r\n" +
"ARS	es-AR	Argentine peso	Argentina	" +
"Испанский(Аргентина)\r\n" +
"AUD	en-AU	Australian dollar	Australia, Christmas Island(CX), " +
" Cocos(Keeling) Islands(CC), " +
" Heard and McDonald Islands(HM), " +
" Kiribati(KI), " +
" Nauru(NR), " +
" Norfolk Island(NF), " +
" Tuvalu(TV), and Australian Antarctic Territory	" +
"Английский(Австралия)\r\n" +
"AZN	az-Latn-AZ	Azerbaijani manat	Azerbaijan	" +
"Азербайджанский(латиница, Азербайджан)\r\n" +
"BAM	hr-BA	Bosnia and Herzegovina convertible mark	" +
" Bosnia and Herzegovina	" +
"Хорватский(латиница, Босния и Герцеговина)\r\n" +
"BDT	bn-BD	Bangladeshi taka	Bangladesh	" +
"Бенгальский(Бангладеш)\r\n" +
"BGN	bg-BG	Bulgarian lev	Bulgaria	" +
"Болгарский(Болгария)\r\n" +
"BHD	ar-BH	Bahraini dinar	Bahrain	" +
"Арабский(Бахрейн)\r\n" +
"BND	ms-BN	Brunei dollar	" +
"Brunei, auxiliary in" +
" Singapore(SG)	" +
"Малайский(Бруней, Дар-эс-Салам)\r\n" +
"BOB	es-BO	Boliviano	" +
" Bolivia	" +
"Испанский(Боливия)\r\n" +
"BRL	pt-BR	Brazilian real	Brazil	" +
"Португальский(Бразилия)\r\n" +
"BWP	tn-BW	Botswana pula	Botswana	" +
"Тсвана(Ботсвана)\r\n" +
"BYR	be-BY	Belarusian ruble	Belarus	" +
"Белорусский(Беларусь)\r\n" +
"BZD	en-BZ	Belize dollar	Belize	" +
"Английский(Белиз)\r\n" +
"CAD	en-CA	Canadian dollar	Canada	" +
"Английский(Канада)\r\n" +
"CDF	fr-CD	Congolese franc	" +
"Democratic Republic of Congo	" +
"Французский(Конго[ДРК])\r\n" +
"CHF	de-CH	Swiss franc	" +
"Switzerland, Liechtenstein (LI)" +
"	Немецкий(Швейцария)\r\n" +
"CLP	es - CL	Chilean peso    " +
" Chile " +
"	Испанский(Чили)\r\n" +
"CNY	zh - CN	Chinese yuan    " +
" China" +
"	Китайский(упрощенное письмо, КНР)\r\n" +
"COP	es - CO	Colombian peso	" +
"Colombia	" +
"Испанский(Колумбия)\r\n" +
"CRC	es - CR	Costa Rican colon	" +
"Costa Rica	" +
"Испанский(Коста - Рика)\r\n" +
"CZK	cs - CZ	Czech koruna    " +
"Czech Republic	" +
"Чешский(Чешская Республика)\r\n" +
"DKK	da - DK	Danish krone    " +
"Denmark, Faroe Islands(FO), Greenland(GL)" +
"	Датский(Дания)\r\n" +
"DOP	es - DO	Dominican peso	" +
"Dominican Republic	" +
"Испанский(Доминиканская республика)\r\n" +
"DZD	ar - DZ	Algerian dinar	" +
"Algeria	" +
"Арабский(Алжир)\r\n" +
"EGP	ar - EG	Egyptian pound	" +
"Egypt, auxiliary in Gaza Strip" +
"	Арабский(Египет)\r\n" +
"EUR	de - DE	Euro	" +
"Andorra(AD), Austria(AT), Belgium(BE), Cyprus(CY) except " +
"Northern Cyprus, Estonia(EE), Finland(FI), France(FR), Germany(DE), Greece(GR), Guadeloupe(GP), Ireland(IE), Italy(IT), Kosovo, Latvia(LV), Luxembourg(LU), Malta(MT), Martinique(MQ), Mayotte(YT), Monaco(MC), Montenegro(ME), Netherlands(NL), Portugal(PT), Reunion(RE), San Marino(SM), Saint Barthélemy(BL), Slovakia(SK), Slovenia(SI), Spain(ES), Saint Pierre and Miquelon(PM), Vatican City(VA); see Eurozone" +
"	Немецкий(Германия)\r\n" +
"GBP	en-GB	Pound sterling	" +
"United Kingdom, the Isle of Man(IM, see Manx pound), " +
"Jersey(JE, see Jersey pound), Guernsey(GG, see Guernsey pound), " +
"South Georgia and the South Sandwich Islands(GS), " +
"British Indian Ocean Territory(IO) (also uses USD), " +
"Tristan da Cunha(SH-TA), and British Antarctic Territory	" +
"Английский(Великобритания)\r\n" +
"GEL	ka-GE	Georgian lari	" +
"Georgia(country) (except Abkhazia(GE-AB) and South Ossetia)" +
"	Грузинское письмо(Грузия)\r\n" +
"GTQ	es-GT	Guatemalan quetzal	" +
"Guatemala	" +
"Испанский(Гватемала)\r\n" +
"HKD	zh-HK	Hong Kong dollar    " +
" Hong Kong, Macao (MO)" +
"	Китайский(традиционное письмо, Гонконг(ОАР))\r\n" +
"HNL	es - HN	Honduran lempira    " +
" Honduras " +
"	Испанский(Гондурас)\r\n" +
"HRK	hr - HR	Croatian kuna	" +
"Croatia	" +
"Хорватский(Хорватия)\r\n" +
"HTG	fr - HT	Haitian gourde	" +
"Haiti	" +
"Французский(Гаити)\r\n" +
"HUF	hu - HU	Hungarian forint    " +
" Hungary	" +
"Венгерский(Венгрия)\r\n" +
"IDR	id - ID	Indonesian rupiah	" +
"Indonesia	" +
"Индонезийский(Индонезия)\r\n" +
"ILS	he - IL	Israeli new shekel	" +
"Israel, State of Palestine(PS)[8]	" +
"Иврит(Израиль)\r\n" +
"INR	hi - IN	Indian rupee    " +
" India	" +
"Хинди(Индия)\r\n" +
"IQD	ar - IQ	Iraqi dinar" +
" Iraq	" +
"Арабский(Ирак)\r\n" +
"IRR	fa - IR	Iranian rial    " +
" Iran	" +
"Персидский\r\n" +
"ISK	is- IS	Icelandic króna" +
" Iceland	" +
"Исландский(Исландия)\r\n" +
"JMD	en - JM	Jamaican dollar" +
" Jamaica	" +
"Английский(Ямайка)\r\n" +
"JOD	ar - JO	Jordanian dinar" +
" Jordan, auxiliary in West Bank" +
"	Арабский(Иордания)\r\n" +
"JPY	ja - JP	Japanese yen    " +
" Japan" +
"	Японский(Япония)\r\n" +
"KES	sw - KE	Kenyan shilling" +
" Kenya" +
"	Суахили(Кения)\r\n" +
"KGS	ky - KG	Kyrgyzstani som" +
" Kyrgyzstan	" +
"Киргизский(Киргизия)\r\n" +
"KHR	km - KH	Cambodian riel  " +
" Cambodia  " +
"	Кхмерский(Камбоджа)\r\n" +
"KRW	ko - KR	South Korean won	" +
" South Korea	" +
"Корейский(Корея)\r\n" +
"KWD	ar - KW	Kuwaiti dinar	" +
"Kuwait	" +
"Арабский(Кувейт)\r\n" +
"KZT	kk - KZ	Kazakhstani tenge	" +
"Kazakhstan	" +
"Казахский(Казахстан)\r\n" +
"LAK	lo - LA	Lao kip " +
" Laos  " +
"	Лаосский(Лаосская Народно - Демократическая Республика)\r\n" +
"LBP	ar - LB	Lebanese pound  " +
" Lebanon	" +
"Арабский(Ливан)\r\n" +
"LTL	lt - LT	Lithuanian litas    " +
" Lithuania " +
"	Литовский(Литва)\r\n" +
"LYD	ar - LY	Libyan dinar    " +
" Libya " +
"	Арабский(Ливия)\r\n" +
"MAD	ar - MA	Moroccan dirham " +
" Morocco	" +
"Арабский(Марокко)\r\n" +
"MDL	ro - MD	Moldovan leu    " +
" Moldova(except " +
" Transnistria)	Румынский(Молдова)\r\n" +
"MKD	mk - MK	Macedonian denar    " +
" Macedonia " +
"	Македонский(Бывшая Югославская Республика Македония)\r\n" +
"MMK	my - MM	Myanmar kyat    " +
" Myanmar   " +
"	Бирманский(Мьянма)\r\n" +
"MNT	mn - MN	Mongolian tugrik    " +
" Mongolia  " +
"	Монгольский(кириллица, Монголия)\r\n" +
"MOP	zh - MO	Macanese pataca " +
" Macao " +
"	Китайский(традиционное письмо, Макао(ОАР))\r\n" +
"MVR	dv - MV	Maldivian rufiyaa   " +
" Maldives  " +
"	Мальдивский(Мальдивы)\r\n" +
"MXN	es - MX	Mexican peso    " +
" Mexico	" +
"Испанский(Мексика)\r\n" +
"MYR	en - MY	Malaysian ringgit   " +
" Malaysia  " +
"	Английский(Малайзия)\r\n" +
"NGN	ha - Latn - NG	Nigerian naira  " +
" Nigeria   " +
"	Хауса(латиница, Нигерия)\r\n" +
"NGN	ig - NG	Nigerian naira  " +
" Nigeria   " +
"	Игбо(Нигерия)\r\n" +
"NGN	yo - NG	Nigerian naira  " +
" Nigeria   " +
"	Йоруба(Нигерия)\r\n" +
"NIO	es - NI	Nicaraguan córdoba  " +
" Nicaragua " +
"	Испанский(Никарагуа)\r\n" +
"NOK	nb - NO	Norwegian krone " +
" Norway, Svalbard and " +
" Jan Mayen(SJ), Bouvet Island(BV), Queen Maud Land, Peter I Island" +
"	Норвежский(букмол, Норвегия)\r\n" +
"NPR	ne - NP	Nepalese rupee    " +
" Nepal   " +
"	Непальский(Непал)\r\n" +
"NZD	en - NZ	New Zealand dollar  " +
" New Zealand, Cook Islands(CK), Niue(NU), Pitcairn(PN; see also Pitcairn Islands dollar), " +
" Tokelau(TK), Ross Dependency	" +
"Английский(Новая Зеландия)\r\n" +
"OMR	ar-OM	Omani rial	" +
"Oman	" +
"Арабский(Оман)\r\n" +
"PAB	es-PA	Panamanian balboa	" +
"Panama	" +
"Испанский(Панама)\r\n" +
"PEN	es-PE	Peruvian nuevo sol" +
"	Peru	" +
"Испанский(Перу)\r\n" +
"PHP	en-PH	Philippine peso	" +
"Philippines	" +
"Английский(Республика Филиппины)\r\n" +
"PKR	pa-Arab-PK	Pakistani rupee	" +
"Pakistan	" +
"Панджаби(Пакистан)\r\n" +
"PKR	sd-Arab-PK	Pakistani rupee	" +
"Pakistan	" +
"Синдхи(Пакистан)\r\n" +
"PKR	ur-PK	Pakistani rupee	" +
"Pakistan	" +
"Урду(Исламская Республика Пакистан)\r\n" +
"PLN	pl-PL	Polish złoty	" +
"Poland	" +
"Польский(Польша)\r\n" +
"PYG	es-PY	Paraguayan guaraní" +
"	Paraguay	" +
"Испанский(Парагвай)\r\n" +
"QAR	ar-QA	Qatari riyal	" +
"Qatar	" +
"Арабская(Катар)\r\n" +
"RON	ro-RO	Romanian new leu	" +
"Romania	" +
"Румынский(Румыния)\r\n" +
"RSD	sr-Latn-RS	Serbian dinar" +
"	Serbia	" +
"Сербский(латиница, Сербия)\r\n" +
"RUB	ru-RU	Russian ruble	" +
"Russia, Abkhazia (GE - AB), South Ossetia, Crimea" +
"	Русский(Россия)\r\n" +
"RWF	rw - RW	Rwandan franc    " +
" Rwanda  " +
"	Киньяруанда(Руанда)\r\n" +
"SAR	ar - SA	Saudi riyal " +
" Saudi Arabia	" +
"Арабский(Саудовская Аравия)\r\n" +
"SEK	sv - SE	Swedish krona / kronor" +
"	Sweden	" +
"Шведский(Швеция)\r\n" +
"SGD	zh - SG	Singapore dollar    " +
" Singapore, auxiliary in " +
" Brunei(BN)	" +
"Китайский(упрощенное письмо, Сингапур)\r\n" +
"SOS	so - SO	Somali shilling " +
" Somalia(except " +
" Somaliland)	" +
"Сомали(Сомали)\r\n" +
"SYP	ar - SY	Syrian pound    " +
" Syria " +
"	Арабский(Сирия)\r\n" +
"THB	th - TH	Thai baht   " +
"Thailand	" +
"Тайский(Таиланд)\r\n" +
"TJS	tg - Cyrl - TJ	Tajikistani somoni" +
"	Tajikistan	" +
"Таджикский(кириллица, Таджикистан)\r\n" +
"TMT	tk - TM	Turkmenistani manat " +
" Turkmenistan	" +
"Туркменский(Туркменистан)\r\n" +
"TND	ar - TN	Tunisian dinar  " +
" Tunisia   " +
"	Арабский(Тунис)\r\n" +
"TRY	tr - TR	Turkish lira    " +
" Turkey, Northern Cyprus " +
"	Турецкий(Турция)\r\n" +
"TTD	en - TT	Trinidad and Tobago dollar	" +
"Trinidad and Tobago	" +
"Английский(Тринидад и Тобаго)\r\n" +
"TWD	zh - TW	New Taiwan dollar" +
"	Taiwan" +
"	Китайский(традиционное письмо, Тайвань)\r\n" +
"UAH	uk - UA	Ukrainian hryvnia" +
"	Ukraine" +
"	Украинский(Украина)\r\n" +
"USD	en - US	United States dollar" +
" 	United States, American Samoa(AS), Barbados(BB)(as well as Barbados Dollar), Bermuda(BM)(as well as Bermudian Dollar), British Indian Ocean Territory(IO)(also uses GBP), British Virgin Islands(VG), Caribbean Netherlands(BQ - Bonaire, Sint Eustatius and Saba), Ecuador(EC), El Salvador(SV), Guam(GU), Haiti(HT), Marshall Islands(MH), Federated States of Micronesia(FM), Northern Mariana Islands(MP), Palau(PW), Panama(PA), Puerto Rico(PR), Timor - Leste(TL), Turks and Caicos Islands(TC), U.S.Virgin Islands(VI), Zimbabwe(ZW)	" +
"Английский(США)\r\n" +
"UYU	es - UY	Uruguayan peso	" +
"Uruguay	" +
"Испанский(Уругвай)\r\n" +
"UZS	uz - Cyrl - UZ	Uzbekistan som	" +
"Uzbekistan	" +
"Узбекский(кириллица, Узбекистан)\r\n" +
"UZS	uz - Latn - UZ	Uzbekistan som	" +
"Uzbekistan	" +
"Узбекский(латиница, Узбекистан)\r\n" +
"VEF	es - VE	Venezuelan bolívar" +
"	Venezuela	" +
"Испанский(Боливарийская Республика Венесуэла)\r\n" +
"VND	vi - VN	Vietnamese dong " +
" Vietnam   " +
"	Вьетнамский(Вьетнам)\r\n" +
"XAF	fr - CM	CFA franc BEAC  " +
" Cameroon(CM), Central African Republic(CF), Republic of the Congo(CG), Chad(TD), Equatorial Guinea(GQ), Gabon(GA)	" +
"Французский(Камерун)\r\n" +
"XCD	en - 029	East Caribbean dollar	" +
"Anguilla(AI), Antigua and Barbuda(AG), Dominica(DM), Grenada(GD), Montserrat(MS), Saint Kitts and Nevis(KN), Saint Lucia(LC), Saint Vincent and the Grenadines(VC)" +
"	Английский(Карибские о - ва)\r\n" +
"XOF	fr - CI CFA franc BCEAO" +
"	Benin(BJ), Burkina Faso(BF), Côte d'Ivoire (CI), " +
"Guinea-Bissau (GW), " +
"Mali (ML), " +
"Niger (NE), " +
"Senegal (SN), " +
"Togo (TG)" +
" Французский (Кот-д'Ивуар)\r\n" +
"YER	ar-YE	Yemeni rial	" +
"Yemen	" +
"Арабский(Йемен)\r\n" +
"ZAR	af-ZA	South African rand" +
"	South Africa	" +
"Африкаанс(Южная Африка)";

        /// <summary>
        /// Builds the code-to-culture map. A failure on one row never stops the loop, so a table
        /// with some unsupported cultures still yields a usable formatter.
        /// </summary>
        public CurrencyFormatter() {
            // Created fresh here, so the map is filled only by the loop below and is never null
            // once construction ends.
            cultures = new Dictionary<string, CultureInfo>();
            // Splitting on '\n' alone leaves a '\r' at the end of each row's last column. That
            // column is never read, so the culture name in column 1 stays clean. The last row has
            // no line break and still comes out as its own row.
            var rows = culturesText.Split(new char[] { '\n' });
            // Rows are handled in table order, and that order decides which culture a repeated
            // code keeps.
            foreach (var row in rows) {
                // RemoveEmptyEntries keeps an empty column from two adjacent tabs from shifting
                // the culture name off index 1. An empty row gives an empty array, so columns[1]
                // throws into the catch below.
                var columns = row.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // Spaces in the culture name are dropped first, so "en - US" loads as "en-US".
                // Any failure for one row is caught here, whether it has fewer than two columns
                // or a culture name that CultureInfo rejects. That row is skipped with a warning,
                // and its code falls back to the plain format in FormatCurrency unless a later row
                // for the same code loads.
                try {
                    // If the platform's culture data doesn't know a name, this constructor throws
                    // and the row is skipped through the catch. For a code with more rows, a later
                    // row may then supply the culture.
                    var culture = new CultureInfo(columns[1].Replace(" ", ""));

                    // Keys use the default case-sensitive ordinal comparer, so "USD" matches but
                    // "usd" falls back to the plain format in FormatCurrency.
                    if (!cultures.ContainsKey(columns[0])) {
                        cultures.Add(columns[0], culture);
                    } else {
                        // A second loaded culture for the same code is only logged and the first
                        // one stays. For AFN, the prs-AF row wins if it loads, and ps-AF is used
                        // only when it doesn't.
                        Debug.LogWarning(string.Format("ERROR in load cultures. {0} is have multiply cultures: {1}", columns[0], row));
                    }
                } catch (System.Exception e) {
                    // Logs the whole row and the exception message as a warning, so the row that
                    // went unused can be found in the table.
                    Debug.LogWarning(string.Format("ERROR in load cultures. Skipped {0}: {1}", row, e.Message));
                }
            }
        }

        /// <summary>
        /// Returns the amount in the culture's currency format when the code was loaded. A null
        /// code makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public string FormatCurrency(string isoCurrency, double result) {
            if (cultures.ContainsKey(isoCurrency)) {
                
                // The "c" specifier takes the symbol, decimal digits, group separators and
                // negative pattern from the culture. For example, USD maps to en-US, so 1234.5
                // gives "$1,234.50".
                return result.ToString("c", cultures[isoCurrency]);
            } else {
                // Fallback for unknown codes. double.ToString() uses the current thread culture,
                // so 1234.5 with code "XYZ" gives "1234.5 XYZ" under an English or invariant
                // culture, and "1234,5 XYZ" where the comma is the decimal separator.
                return result.ToString() + " " + isoCurrency;
            }
        }
    }
}
