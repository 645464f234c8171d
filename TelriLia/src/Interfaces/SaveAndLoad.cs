/*
 * Declares View, which returns a string for a filename, and an asynchronous SaveAndView for a
 * MemoryStream.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace TelriLia.interfaces
{
    public interface ISaveAndLoad
    {

        string View(string filename);
        Task SaveAndView(String filename, MemoryStream stream);
    }
}
