/*
 * Creates the controller and the window, gives the window back to the controller, and runs the
 * message loop on an STA thread.
 */
using System;
using System.Windows.Forms;
using Deforma.Controller;

namespace Deforma
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            MainController controller = new MainController();
            MainWindow window = new MainWindow(controller);
            // The window takes the controller when it is built; the controller is given the window
            // afterwards.
            controller.MainWindow = window;
            Application.Run(window);
        }
    }
}
