/*
 * Declares a read-only Version string for an implementing class to report.
 */
using System;

namespace TelriLia.interfaces
{
    public interface IVersionCheck
    {

        string Version { get; }

    }
}
