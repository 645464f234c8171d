/*
 * Declares four page callbacks: appearing, disappearing, appeared and disappeared.
 */
using Xamarin.Forms;

namespace TelriLia
{
    public interface IManualCarouselPage
    {
        void OnPageAppearing();
        void OnPageDisappearing();
        void OnPageAppeared();
        void OnPageDisappeared();
    }
}
