/*
 * Builds a display-ready promo offer from a server Offer response. It copies the id, link and
 * image URLs, parses the comma-separated close-button rectangles and colours, and creates 1x1
 * placeholder textures for the landscape and portrait images. GetCloseButtonRectUV picks the
 * rectangle for the current orientation and turns its pixel values into fractions of the matching
 * texture's size.
 */
using System;
using UnityEngine;
using DalriVex.Center.Client.Response;

namespace DalriVex.Center
{
    public class PromoOffer
    {
        public string applicationLink;
        public bool rewarded;
        public string landscapeImageUrl;
        public string portraitImageUrl;
        public Texture2D landscapeImage;
        public Texture2D portraitImage;
        public Rect landscapeCloseButtonCoords;
        public Rect portraitCloseButtonCoords;
        public Color bgColor;
        public Color rewardLabelColor;
        public long id;

        public PromoOffer(Offer offer)
        {
            id = offer.id;
            applicationLink = offer.applicationLink;
            rewarded = offer.rewarded;
            landscapeImageUrl = offer.landscapeImage;
            portraitImageUrl = offer.portraitImage;
            // While a texture stays 1x1, GetCloseButtonRectUV divides by 1 and returns the pixel
            // coordinates unchanged.
            landscapeImage = new Texture2D(1, 1);
            portraitImage = new Texture2D(1, 1);

            string[] landscapeCoords = offer.landscapeCloseButtonCoords.Split(',');
            string[] portraitCoords = offer.portraitCloseButtonCoords.Split(',');

            // Coordinates arrive as "x,y,width,height" integers, e.g. "10,20,64,64" gives
            // Rect(10,20,64,64); fewer than four parts throws IndexOutOfRangeException and a
            // non-integer part throws FormatException.
            landscapeCloseButtonCoords = new Rect(int.Parse(landscapeCoords[0]), int.Parse(landscapeCoords[1]), int.Parse(landscapeCoords[2]), int.Parse(landscapeCoords[3]));
            portraitCloseButtonCoords = new Rect(int.Parse(portraitCoords[0]), int.Parse(portraitCoords[1]), int.Parse(portraitCoords[2]), int.Parse(portraitCoords[3]));

            string[] bg = offer.bgColor.Split(',');
            string[] label = offer.rewardLabelColor.Split(',');

            // Colours are "r,g,b[,a]" bytes from 0 to 255, and alpha is 255 when only three parts
            // are given, so "255,0,0" is opaque red; a part above 255 makes byte.Parse throw.
            bgColor = new Color32(byte.Parse(bg[0]), byte.Parse(bg[1]), byte.Parse(bg[2]), bg.Length > 3 ? byte.Parse(bg[3]) : (byte)255);
            rewardLabelColor = new Color32(byte.Parse(label[0]), byte.Parse(label[1]), byte.Parse(label[2]), label.Length > 3 ? byte.Parse(label[3]) : (byte)255);
        }

        public Rect GetCloseButtonRectUV(ScreenOrientation orientation)
        {
            Texture2D image = landscapeImage;
            Rect coords = landscapeCloseButtonCoords;

            // Any orientation other than the two portrait ones, including landscape and auto or
            // unknown values, keeps the landscape image and rectangle.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                image = portraitImage;
                coords = portraitCloseButtonCoords;
            }

            // Example: coords (900,20,100,100) on a 1000x500 image give (0.9,0.04,0.1,0.2).
            return new Rect(coords.x / image.width, coords.y / image.height, coords.width / image.width, coords.height / image.height);
        }
    }
}
