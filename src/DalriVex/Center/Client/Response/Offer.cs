namespace DalriVex.Center.Client.Response
{
    /// <summary>
    /// One cross-promo offer as the server sends it. The images are URLs, the close-button coords
    /// "x,y,width,height" in pixels of the image, the colours "r,g,b" or "r,g,b,a" bytes.
    /// </summary>
    public class Offer
    {
        public long id;
        public string applicationLink;
        public bool rewarded;
        public string landscapeImage;
        public string portraitImage;
        public string landscapeCloseButtonCoords;
        public string portraitCloseButtonCoords;
        public string bgColor;
        public string rewardLabelColor;
    }
}
