/*
 * A Frame subclass that, on iOS and Android, removes padding and the border and sets a light grey
 * background; other platforms keep the Frame defaults.
 */
using System;
using Xamarin.Forms;

namespace SmartAC.Controls
{
    public class CardView : Frame
    {
        public CardView()
        {
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                HasShadow = false;
                Padding = 0;
                BorderColor = Color.Transparent;
                BackgroundColor = Color.FromHex("#fafafa");
            }
            if (Device.RuntimePlatform.Equals("Android"))
            {
                // Android is the only platform that gets a shadow.
                HasShadow = true;
                Padding = 0;
                BorderColor = Color.Transparent;
                BackgroundColor = Color.FromHex("#fafafa");
            }
        }
    }
}
