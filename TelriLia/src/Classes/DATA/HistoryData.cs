/*
 * Bindingimg pairs an ImageSource with column and row values that are kept as strings.
 */
using System;

using Xamarin.Forms;

namespace TelriLia.Classes.DATA
{
    public class Bindingimg
    {
        public ImageSource imgsrc { get; set; }
        public String col { get; set; }
        public String row { get; set; }
    }
}
