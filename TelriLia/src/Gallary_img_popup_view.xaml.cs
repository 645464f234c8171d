/*
 * Shows one image full-screen with pinch-to-zoom and drag-to-pan, both acting on the page Content.
 * Both handlers keep its anchor at the top-left and clamp translation to between minus (scale − 1)
 * × size and 0, so the content's edges never move inside the view. The two gestures share xOffset
 * and yOffset, saved when either gesture completes and used as the base for the next.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelriLia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Gallary_img_popup_view : ContentPage
    {
        /// <summary>
        /// currentScale starts at 0, so the first Running pinch update is clamped up to 1.
        /// </summary>
        private double startScale, currentScale, xOffset, yOffset, startX, startY;
        public Gallary_img_popup_view(ImageSource im, string ti)
        {
            InitializeComponent();
            img.Source = im;
            this.Title = ti;
        }

        private void PinchGestureRecognizer_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    startScale = Content.Scale;
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;
                case GestureStatus.Running:
                    // e.Scale is relative to the previous update, so the change accumulates, e.g.
                    // startScale 1 and e.Scale 1.1 add 0.1.
                    currentScale += (e.Scale - 1) * startScale;
                    currentScale = Math.Max(1, currentScale);
                    double renderedX = Content.X + xOffset;
                    // Turns the pinch origin, a proportion of the page, into a proportion of the
                    // scaled content.
                    double deltaX = renderedX / Width;
                    double deltaWidth = Width / (Content.Width * startScale);
                    double originx = (e.ScaleOrigin.X - deltaX) * deltaWidth;
                    double renderedY = Content.Y + yOffset;
                    double deltaY = renderedY / Height;
                    double deltaHeight = Height / (Content.Height * startScale);
                    double originy = (e.ScaleOrigin.Y - deltaY) * deltaHeight;
                    // Shifts the offset so the point under the fingers stays put as the scale
                    // grows.
                    double targetX = xOffset - (originx * Content.Width) * (currentScale - startScale);
                    double targetY = yOffset - (originy * Content.Height) * (currentScale - startScale);
                    // e.g. width 300 at scale 2 limits TranslationX to between −300 and 0.
                    Content.TranslationX = Math.Min(0, Math.Max(targetX, -Content.Width * (currentScale - 1)));
                    Content.TranslationY = Math.Min(0, Math.Max(targetY, -Content.Height * (currentScale - 1)));
                    Content.Scale = currentScale;
                    break;
                case GestureStatus.Completed:
                    // Saved so the next pan or pinch starts from where this one ended.
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }

        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Starting totals are subtracted in Running, so only movement since the start
                    // applies.
                    startX = e.TotalX;
                    startY = e.TotalY;
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;
                case GestureStatus.Running:
                    // At scale 1 this is 0, so panning cannot move unzoomed content.
                    double maxX = Content.Scale * Content.Width - Content.Width;
                    Content.TranslationX = Math.Min(0, Math.Max(-maxX, xOffset + e.TotalX - startX));
                    double maxY = Content.Scale * Content.Height - Content.Height;
                    Content.TranslationY = Math.Min(0, Math.Max(-maxY, yOffset + e.TotalY - startY));
                    break;
                case GestureStatus.Completed:
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }
    }
}
