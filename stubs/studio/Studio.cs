// Stand-in for the studio: a plain window that calls the plug-in's init, config and quit.
using System;
using System.Threading;
using System.Windows.Forms;

static class Studio
{
    /// <summary>
    /// Открывает окно студии, запускает плагин и завершает его при закрытии окна.
    /// </summary>
    [STAThread]
    static void Main()
    {
        Form studio = new Form { Text = "Studio" };
        Button config = new Button { Text = "Config", Parent = studio };
        // ShowMainForm runs its own message loop, so it gets a thread of its own.
        config.Click += (sender, e) =>
        {
            Thread thread = new Thread(gen_airlite.Plugin.Config);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        };
        studio.FormClosing += (sender, e) => gen_airlite.Plugin.Quit();
        gen_airlite.Plugin.Init(studio.Handle);
        Application.Run(studio);
    }
}
