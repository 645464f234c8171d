using System.Collections.Generic;
using Xamarin.Forms;

namespace TelriLia
{
    public class ManualCarouselView : ContentView
    {
        int _currentPage;

        public List<Layout> Pages { get; set; }

        public void Initialise(int initialPage)
        {
            _currentPage = initialPage;
            var page = Pages[_currentPage];

            (page as IManualCarouselPage)?.OnPageAppearing();
            Content = page;
            (page as IManualCarouselPage)?.OnPageAppeared();
        }

        public void AdvancePage(int step)
        {
            if (Pages == null || Pages.Count == 0)
                return;

            var oldPage = Pages[_currentPage];
            _currentPage = ((_currentPage + step) % Pages.Count + Pages.Count) % Pages.Count;
            var newPage = Pages[_currentPage];

            (oldPage as IManualCarouselPage)?.OnPageDisappearing();
            (newPage as IManualCarouselPage)?.OnPageAppearing();
            Content = newPage;
            (oldPage as IManualCarouselPage)?.OnPageDisappeared();
            (newPage as IManualCarouselPage)?.OnPageAppeared();
        }
    }
}
