/*
 * Trims the running Unity version string to its dotted numeric parts through a static method; the
 * empty instance constructor does nothing.
 */
using UnityEngine;

namespace DalriVex.Center
{
    public class Helper
    {
        public Helper()
        {

        }

        /// <summary>
        /// Возвращает версию юнити
        /// 5.3.5f1 --> 5.3.5
        /// 5.3.2a --> 5.3.2
        /// 5.3.2p1 --> 5.3.2
        /// </summary>
        public static string GetUnityVersion()
        {
            var result = string.Empty;
            var parts = Application.unityVersion.Split(".".ToCharArray());
            for(int i = 0; i < parts.Length; i++)
            {
                int v = 0;
                // A part made only of digits is kept whole.
                if(int.TryParse(parts[i], out v))
                {
                    if (i == 0)
                        result = parts[i];
                    else
                        result += "." + parts[i];
                }
                else
                {
                    // A part like "1f1" splits on non-digit runs into "1" and "1", and only the
                    // leading digits are kept, so "2019.4.1f1" becomes "2019.4.1".
                    var digitRuns = System.Text.RegularExpressions.Regex.Split(parts[i], "[^\\d]+");
                    if(digitRuns.Length > 0)
                    {
                        if(int.TryParse(digitRuns[0], out v))
                        {
                            result += "." + digitRuns[0];
                        }
                    }
                }
            }
            return result;
        }
    }
}
