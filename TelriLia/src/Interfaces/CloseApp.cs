/*
 * Declares one parameterless CloseApp operation for an implementing class to carry out.
 */
namespace TelriLia.interfaces
{
    public interface ICloseApplication
    {
        void CloseApp();
    }
}
