/*
 * Exposes a view's GL control; MainWindow returns its own field from it.
 */
namespace Deforma.BaseInterfaces
{
    public interface IMainWindowView
    {
        OpenTK.GLControl GetGLControl();
    }
}
