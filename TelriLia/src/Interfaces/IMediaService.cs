/*
 * Declares image access through an async Stream getter and an img method that returns a string.
 */
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TelriLia.interfaces
{
    public interface IMediaService
    {
        Task<Stream> GetImageStreamAsync();
        string img();
       
    }
}
