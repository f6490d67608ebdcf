/*
 * Fetches promotional offers through a server client, downloads each offer's banner images, and
 * draws a full-screen animated banner when ShowPromo is called. Awake registers the static
 * instance and prepares state, and Start sends the client's start request. The client's callbacks
 * only raise flags, which FixedUpdate consumes to launch download coroutines, raise the reward
 * event, and retry start or check requests on timers. Update drives the zoom animation and turns
 * finished touches into Click, which maps the offer's close-button rectangle onto the drawn banner
 * and calls HideBanner. OnGUI paints the background, the banner or a LOADING label, and an
 * optional reward strip; SGSocial beside it builds share links.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DalriVex.Center.Client;
using DalriVex.Center.Client.Response;
using UnityEngine;

namespace DalriVex.Center
{
    public class SGPromo : MonoBehaviour
    {
        /// <summary>
        /// Passed to DPromoResult: Skipped when ShowPromo finds no ready offer, Clicked after a tap
        /// outside the close area, Showed after a tap on the close area.
        /// </summary>
        public enum PromoStatusEnum
        {
            Clicked = 0, 
            Showed = 1, 
            Skipped = 2
        }

        public delegate void DPromoResult(PromoStatusEnum status);
        public delegate void DRewardReceived(IEnumerable<Reward> rewards);
        /// <summary>
        /// Raised from FixedUpdate after a successful start or check, and only when the client
        /// holds at least one reward and someone has subscribed.
        /// </summary>
        public static event DRewardReceived OnRewardReceived;

        private Client.Client sgCenterClient;
        /// <summary>
        /// Time.time of the last start or check request; one shared throttle for both the 10 s
        /// start retry and the 60 s check.
        /// </summary>
        private float lastCheck = 0f;
        /// <summary>
        /// Asks for a check even when offers already exist; cleared when that check is sent.
        /// </summary>
        private bool forceCheck = false;
        private string userId;
        private List<PromoOffer> offers;
        /// <summary>
        /// Callbacks only set these three flags; FixedUpdate clears each one and does the matching
        /// work.
        /// </summary>
        private bool needUpdateOffers = false;
        private bool needUpdateRewards = false;
        private bool needUpdateMyIcon = false;
        private bool testing = false;
        private Texture2D myRewardIcon = null;
        /// <summary>
        /// A 1x1 texture stretched over the whole screen; its single pixel is recoloured to the
        /// shown offer's bgColor.
        /// </summary>
        private Texture2D bgTexture;
        /// <summary>
        /// Set by Awake, so the most recently awakened component is the one the static members use.
        /// </summary>
        private static SGPromo instance;

        public static bool IsPromoReady
        {
            get
            {
                if (instance == null)
                    return false;

                // offers only receives offers whose two images both downloaded, and
                // UpdateOffersCoroutine empties it at the start of each refresh, so this can turn
                // false while a refresh runs.
                return instance.offers.Count > 0;
            }            
        }

        private PromoOffer showingPromo = null;
        private bool loading = false;
        private float startTime = 0f;
        private DPromoResult callback;
        /// <summary>
        /// Full-size fitted banner area in GUI coordinates from the last OnGUI; Click locates the
        /// close button against it, not against the scaled drawing.
        /// </summary>
        private Rect bannerRect;
        /// <summary>
        /// Banner scale from BackEaseOut: starts at 0, passes slightly above 1, and settles at 1
        /// after 0.5 s.
        /// </summary>
        private float sizeK;        
        public static bool IsShowingBanner
        {
            get 
            {
                if (instance == null)
                    return false;
                return instance.showingPromo != null;
            }
        }

        private bool IsRewardShown
        {
            // The reward strip needs a rewarded offer, a positive reward amount, and a downloaded
            // icon; if the icon download failed, the strip is hidden.
            get { return showingPromo != null && showingPromo.rewarded && (sgCenterClient.MyRewardAmount > 0 && myRewardIcon != null); }
        }

        /// <summary>
        /// On resume, if more than 5 s have passed since the last request, lastCheck is pushed far
        /// back so the 60 s gate in FixedUpdate passes on the next tick.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus && Time.time - lastCheck > 5f)
            {
                lastCheck = -9999f;
                forceCheck = true;
            }
        }


        #region Public methods

        /// <summary>
        /// Calling this while a banner is up replaces the shown offer and the stored callback, and
        /// restarts the animation.
        /// </summary>
        public static void ShowPromo(DPromoResult callback = null)
        {
            if (IsPromoReady)
            {
                instance.loading = false;
                instance.sizeK = 0.5f;
                instance.callback = callback;
                // Ordering by a fresh random value per element shuffles the list; IsPromoReady
                // guarantees at least one offer.
                instance.showingPromo = instance.offers.OrderBy(o => UnityEngine.Random.value).FirstOrDefault();
                instance.startTime = Time.time;
                instance.bgTexture.SetPixel(0, 0, instance.showingPromo.bgColor);
                instance.bgTexture.Apply();
            }
            else
            {
                if (callback != null)
                    callback.Invoke(PromoStatusEnum.Skipped);
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Letterboxes the texture into rect keeping its aspect; offsets are computed from zero,
        /// without adding rect.x or rect.y. Example: 200x100 texture (aspect 2) into 100x100 gives
        /// w=100, h=50, y=(100-50)*0.5=25, so (0,25,100,50).
        /// </summary>
        private static Rect FitToRect(Texture2D texture, Rect rect)
        {
            float imageAspect = texture.width / (float)texture.height;
            float targetAspect = rect.width / rect.height;

            if (imageAspect > targetAspect)
            {
                float w = rect.width;
                float h = w / imageAspect;
                return new Rect(0, (rect.height - h) * 0.5f, rect.width, h);
            }
            else
            {
                float h = rect.height;
                float w = imageAspect * h;
                return new Rect((rect.width - w) * 0.5f, 0, w, rect.height);
            }
        }

        /// <summary>
        /// Runs before Start, so offers exists before IsPromoReady can read it and userId is set
        /// before Start builds the client.
        /// </summary>
        private void Awake()
        {
            instance = this;
            bgTexture = new Texture2D(1, 1);            
            bgTexture.SetPixel(0, 0, Color.black);
            bgTexture.Apply();
            offers = new List<PromoOffer>();
            userId = SGCenter.GetUserId();           
        }
        
        private void Start()
        {
            // The platform is fixed to Android. If start fails, FixedUpdate keeps resending it
            // every 10 s while StartSent stays false.
            sgCenterClient = new Client.Client(SGCenter.instance.sgCenterSettings.appKey, userId, Platform.Android, Debug.isDebugBuild);

            if (sgCenterClient != null)
            {
                sgCenterClient.Start(StartResult);
            }
        }
        
        /// <summary>
        /// Draw order matters: background first, banner over it, then the reward strip at the
        /// bottom.
        /// </summary>
        private void OnGUI()
        {
            if (!IsShowingBanner)
                return;

            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), bgTexture);

            // Only the four portrait and landscape orientations pick a texture.
            ScreenOrientation orientation = GetDeviceOrientation();
            Texture2D texture = null;
            if (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
            {
                texture = showingPromo.landscapeImage;
            }
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                texture = showingPromo.portraitImage;
            }

            Rect bannerR = new Rect(0f, 0f, Screen.width, Screen.height);
            
            // The strip height is 8% of the shorter screen side, e.g. 1920x1080 gives 86.4 px, and
            // the labels use 80% of it as font size.
            float rewardH = Mathf.Min(Screen.width, Screen.height) * 0.08f;
            if (IsRewardShown)
            {
                // The banner area shrinks by the strip height so the banner fits above the strip.
                bannerR = new Rect(bannerR.x, bannerR.y, bannerR.width, bannerR.height - rewardH);
            }
            
            bannerR = FitToRect(texture, bannerR);
            bannerRect = bannerR;

            // While HideBanner waits for the server, a LOADING label replaces the banner and the
            // method returns before the reward strip is drawn.
            if (loading)
            {
                GUI.Label(new Rect(0f, 0f, Screen.width, Screen.height), "LOADING", new GUIStyle()
                    {
                        fontSize = (int)(rewardH * 0.8),
                        normal = new GUIStyleState() { textColor = showingPromo.rewardLabelColor },
                        alignment = TextAnchor.MiddleCenter,
                        stretchWidth = true,
                        wordWrap = false
                    });
                return;
            }            
            else
            {
                // The fitted rect is scaled by sizeK around its centre: with width 1000 and sizeK
                // 0.5, the drawn width is 500 and x moves by 250.
                float cutScale = bannerR.width * sizeK;
                float cutScaleH = bannerR.height * sizeK;

                Rect formatRect = new Rect(bannerR.x + (bannerR.width - cutScale) / 2f, bannerR.y + (bannerR.height - cutScaleH) / 2f, cutScale, cutScaleH);

                GUI.DrawTexture(formatRect, texture);
            }

            if (IsRewardShown)
            {
                // GUI coordinates start at the top, so this area is the bottom strip.
                GUILayout.BeginArea(new Rect(0f, Screen.height - rewardH, Screen.width, rewardH));                
                GUILayout.BeginHorizontal();
                {
                    GUILayout.FlexibleSpace();

                    // English by default; each language check below may overwrite it with the
                    // system language's text.
                    string installText = "INSTALL AND GET";

                    if (Application.systemLanguage == SystemLanguage.Russian)
                        installText = "УСТАНОВИ И ПОЛУЧИ";
                    if (Application.systemLanguage == SystemLanguage.French)
                        installText = "INSTALLEZ ET RECEVEZ";
                    if (Application.systemLanguage == SystemLanguage.German)
                        installText = "INSTALLIEREN UND ERHALTEN";
                    if (Application.systemLanguage == SystemLanguage.Spanish)
                        installText = "INSTALAR Y OBTENGA";
                    if (Application.systemLanguage == SystemLanguage.Italian)
                        installText = "INSTALLIERE LA E OTTENERE";
                    if (Application.systemLanguage == SystemLanguage.Korean)
                        installText = "설치 및 얻";
                    if (Application.systemLanguage == SystemLanguage.Chinese)
                        installText = "安装并获得";

                    GUILayout.Label(installText + " " + sgCenterClient.MyRewardAmount.ToString(), new GUIStyle() 
                    {
                        fontSize = (int)(rewardH * 0.8),
                        normal = new GUIStyleState() { textColor = showingPromo.rewardLabelColor },
                        alignment = TextAnchor.UpperCenter,
                        stretchWidth = true,
                        wordWrap = false 
                    });
                    GUILayout.Space(rewardH * 0.2f);
                    // Reserves a square layout slot the size of the strip for the reward icon.
                    Rect myIconRect = GUILayoutUtility.GetRect(rewardH, rewardH);
                    GUI.DrawTexture(myIconRect, myRewardIcon, ScaleMode.ScaleToFit);
                    GUILayout.FlexibleSpace();
                }
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
        }

        /// <summary>
        /// Success asks for offers, rewards and the reward icon; CheckResult refreshes only offers
        /// and rewards.
        /// </summary>
        private void StartResult(int error, string message)
        {
            if (error != 0)
            {
                Debug.LogWarning("Couldn't initialize SGPromo. " + message);
            }
            else
            {
                Debug.Log("SGCenter successfully initialized " + (sgCenterClient.Test ? "[AS TEST BUILD]" : string.Empty));
                needUpdateOffers = true;
                needUpdateRewards = true;
                needUpdateMyIcon = true;
            }
        }

        private void CheckResult(int error, string message)
        {
            if (error != 0)
            {
                Debug.LogWarning("SGCenter check fail. " + message);
            }
            else
            {
                needUpdateOffers = true;
                needUpdateRewards = true;
            }
        }

        /// <summary>
        /// Up to 5 attempts with a 3 s wait after each failure, including the last one.
        /// </summary>
        private IEnumerator UpdateMyRewardIconCoroutine()
        {
            // With no URL the icon keeps its previous value.
            if (string.IsNullOrEmpty(sgCenterClient.MyRewardUrl))
                yield break;

            WWW www = null;
            for (int i = 0; i < 5; i++)
            {                
                www = new WWW(sgCenterClient.MyRewardUrl);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                    break;

                yield return new WaitForSeconds(3f);
            }
            
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Failed to load reward icon");
                myRewardIcon = null;
            }                
            else
            {
                // LoadImageIntoTexture resizes this 1x1 placeholder to the downloaded image.
                myRewardIcon = new Texture2D(1, 1);
                www.LoadImageIntoTexture(myRewardIcon);
            }
        }        

        /// <summary>
        /// Each offer gets up to 3 attempts, 5 s apart. An offer is kept once both images have
        /// downloaded; after 3 failures it is dropped. The textures of the offers it replaces are
        /// destroyed, except those of the banner on screen.
        /// </summary>
        private IEnumerator UpdateOffersCoroutine()
        {
            // The banner on screen keeps its textures because OnGUI still draws them.
            foreach (var old in offers.Where(o => o != showingPromo))
            {
                Destroy(old.landscapeImage);
                Destroy(old.portraitImage);
            }
            offers.Clear();
            foreach (var offer in sgCenterClient.Offers)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each attempt starts from a fresh PromoOffer built from the server data.
                    PromoOffer promoOffer = new PromoOffer(offer);
                    WWW landscapeWww = new WWW(promoOffer.landscapeImageUrl);
                    yield return landscapeWww;
                    
                    landscapeWww.LoadImageIntoTexture(promoOffer.landscapeImage);

                    WWW portraitWww = new WWW(promoOffer.portraitImageUrl);
                    yield return portraitWww;

                    portraitWww.LoadImageIntoTexture(promoOffer.portraitImage);

                    if (string.IsNullOrEmpty(landscapeWww.error) && string.IsNullOrEmpty(portraitWww.error))
                    {
                        offers.Add(promoOffer);
                        break;
                    }
                    else
                    {
                        yield return new WaitForSeconds(5f);
                    }
                }                
            }
        }

        private ScreenOrientation GetDeviceOrientation()
        {
            return Screen.orientation;
        }

        private void FixedUpdate()
        {
            if (sgCenterClient == null)
                return;            

            if (needUpdateOffers)
            {
                needUpdateOffers = false;
                // Started by name so StopCoroutine by the same name can halt a running refresh
                // before the restart, leaving only one coroutine clearing and filling offers.
                StopCoroutine("UpdateOffersCoroutine");
                StartCoroutine("UpdateOffersCoroutine");
            }

            if (needUpdateMyIcon)
            {
                needUpdateMyIcon = false;
                StartCoroutine(UpdateMyRewardIconCoroutine());
            }

            if (needUpdateRewards)
            {
                needUpdateRewards = false;
                // Rewards is enumerated to count it; the event receives the client's sequence
                // itself.
                if (sgCenterClient.Rewards.Count() > 0 && OnRewardReceived != null)
                {
                    OnRewardReceived(sgCenterClient.Rewards);                    
                }
            }            

            //repeat error start
            if (!sgCenterClient.StartSent)
            {
                // Resends start at most every 10 s until the client reports it as sent.
                if (Time.time - lastCheck > 10f)
                {
                    lastCheck = Time.time;
                    sgCenterClient.Start(StartResult);
                }
            }

            if (sgCenterClient.StartSent)
            {
                // After start, a check is sent only when there are no offers or a resume forced
                // one, at most once per 60 s.
                if (sgCenterClient.Offers.Count() == 0 || forceCheck)
                {
                    if (Time.time - lastCheck > 60f)
                    {
                        lastCheck = Time.time;
                        forceCheck = false;
                        sgCenterClient.Check(CheckResult);
                    }
                }
            }
        }

        /// <summary>
        /// The banner stays up, showing LOADING, until the server answers; taps meanwhile are
        /// ignored. result true reports Clicked and opens the store link; false, from the close
        /// button, reports Showed.
        /// </summary>
        private void HideBanner(bool result)
        {
            if (!IsShowingBanner || loading)
                return;

            loading = true;
            // The response callback runs whatever err holds, so the banner closes and the result
            // callback fires even after a failed report.
            sgCenterClient.Offer(showingPromo.id, result, (err, m) =>
                {
                    if (result)
                        Application.OpenURL(showingPromo.applicationLink);

                    showingPromo = null;
                    if (callback != null)
                        callback.Invoke(result ? PromoStatusEnum.Clicked : PromoStatusEnum.Showed);
                });
        }

        /// <summary>
        /// Any tap outside the close area, even beyond the banner image, counts as a click.
        /// </summary>
        private void Click(Vector2 position)
        {
            if (!IsShowingBanner)
                return;

            // close rect check
            Rect closeR = showingPromo.GetCloseButtonRectUV(GetDeviceOrientation());

            // Maps the offer's fractional close rect onto bannerRect. Example: bannerRect
            // (100,200,800,400) and close rect (0.9,0,0.1,0.1) give (820,200,80,40).
            Rect realCloseR = new Rect(
                bannerRect.x + bannerRect.width * closeR.x, bannerRect.y + bannerRect.height * closeR.y,
                bannerRect.width * closeR.width, bannerRect.height * closeR.height);
            // Touch positions start at the bottom of the screen and GUI rects at the top, so y is
            // flipped.
            if (realCloseR.Contains(new Vector2(position.x, Screen.height - position.y)))
            {                
                HideBanner(false);
            }
            else
            {
                HideBanner(true);
            }
        }

        /// <summary>
        /// Back ease-out: t is elapsed time, b the start value, c the change, d the duration;
        /// s=1.70158 sets roughly a 10% overshoot. t=0 gives b and t=d gives b+c.
        /// </summary>
        public static double BackEaseOut (double t, double b, double c, double d) {
			double s = 1.70158;
			return ((t = t / d - 1) * t * ((s + 1) * t + s) + 1) * c + b;
		}
        
        private void Update()
        {            
            // Elapsed time is clamped to 0.5 s, so after the animation sizeK stays at exactly 1;
            // this runs every frame, whether or not a banner is shown.
            sizeK = (float)BackEaseOut(Mathf.Clamp(Time.time - startTime, 0f, 0.5f), 0, 1, 0.5);
            
            
            foreach (Touch touch in Input.touches)
            {
                // Only touches that end this frame count, one Click each.
                if (touch.phase == TouchPhase.Ended)
                {
                    Click(touch.position);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Static helpers that escape their arguments into share URLs and open them with the system
    /// browser; Start and Update are empty.
    /// </summary>
    public class SGSocial : MonoBehaviour
    {
        public static void SimpleShareTwitter(string messageText, string link)
        {
            string url = "https://twitter.com/intent/tweet?text=";
            url += WWW.EscapeURL(messageText);
            url += "&url=" + WWW.EscapeURL(link);

            Application.OpenURL(url);
        }

        public static void SimpleShareFacebook(string appId, string messageText, string img, string link)
        {
            // {0} appears twice, so the link serves as both link and redirect_uri; appId is added
            // unescaped.
            string url = string.Format(
                "https://m.facebook.com/dialog/feed?app_id=" + appId + "&link={0}&redirect_uri={0}&description={1}&picture={2}",                
                WWW.EscapeURL(link),
                WWW.EscapeURL(messageText),                
                WWW.EscapeURL(img)
                );

            Application.OpenURL(url);
        }

        public static void SimpleShareVkontakte(string messageText, string img, string link)
        {
            string url = "http://vk.com/share.php?url=";
            url += WWW.EscapeURL(link);
            url += "&image=" + WWW.EscapeURL(img);
            url += "&description=" + WWW.EscapeURL(messageText);

            Application.OpenURL(url);
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }

}
