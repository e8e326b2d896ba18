/*
 * Runs the plug-in against a fake studio window procedure. Each message the plug-in sends is
 * recorded in sent as "hwnd msg wParam lParam", and answer sets what the studio returns. The tests
 * call Plugin and Module1 directly, then check the recorded lines, returned values, the main
 * window in Window.main, and the settings and string helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using gen_airlite;
using Xunit;

// One class, so that the tests of Module1's static state never run side by side.
public unsafe class PluginTests
{
    delegate int WndProc(IntPtr hwnd, uint msg, uint wParam, int lParam);

    static readonly List<string> sent = new List<string>();
    static int answer;
    /// <summary>
    /// Held in a static field, so the delegate stays reachable for as long as native code may call
    /// it.
    /// </summary>
    static readonly WndProc studio = (hwnd, msg, wParam, lParam) =>
    {
        sent.Add(hwnd + " " + msg + " " + wParam + " " + lParam);
        return answer;
    };

    [DllImport("libwin32")]
    static extern void SetStudioWindowProc(WndProc proc);

    [DllImport("libc.so.6")]
    static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with this procedure
    /// registered and an empty record.
    /// </summary>
    public PluginTests()
    {
        SetStudioWindowProc(studio);
        sent.Clear();
    }

    static sbyte* Ansi(string text)
    {
        return (sbyte*)Marshal.StringToHGlobalAnsi(text);
    }

    static mForm WaitForWindow(mForm old)
    {
        // The window must have a created handle, because the tests then call Invoke on it. Passing
        // the previous window skips it while it is being replaced.
        while (Window.main == null || Window.main == old || !Window.main.IsHandleCreated)
        {
            Thread.Sleep(20);
        }
        return Window.main;
    }

    static Thread Config()
    {
        Thread thread = new Thread(Plugin.Config);
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return thread;
    }

    [Fact]
    public void StartSendsToStudioWindowAndQuitClosesMainWindow()
    {
        Plugin.Init(new IntPtr(77));
        WaitForWindow(null);
        Module1.spl_exit_studio();
        Plugin.Quit();
        Assert.Null(Window.main);
        // Only the first message sent is checked.
        Assert.Equal("77 1024 0 1", sent[0]);
    }

    [Fact]
    public void ConfigOpensOneMainWindowAndANewOneAfterItCloses()
    {
        Thread first = Config();
        mForm window = WaitForWindow(null);
        // A second Config while a window is open must return within five seconds.
        Assert.True(Config().Join(5000));
        window.Invoke(new Action(window.Close));
        // Closing runs on the window's own thread and ends the first Config thread; after that,
        // Window.main is expected to be null.
        first.Join();
        Assert.Null(Window.main);
        Config();
        mForm next = WaitForWindow(window);
        next.Invoke(new Action(next.Close));
    }

    [Fact]
    public void CommandsCarryNumberAndPackedData()
    {
        SPLGeneralPlugin plugin = new SPLGeneralPlugin { hwndParent = new IntPtr(5) };
        Module1.spl_plugin(&plugin);
        Module1.spl_play_file(7);
        Module1.spl_play_predefined_cart(1, 2);
        Module1.spl_set_player_volume(3, 80);
        Module1.spl_plugin(null);
        Assert.Equal(-1, Module1.spl_options(1, 1));
        // Two values are packed as high and low word: 2 * 65536 + 1 = 131073 and 80 * 65536 + 3 =
        // 5242883. After spl_plugin(null), nothing more is sent.
        Assert.Equal(new[] { "5 1024 7 12", "5 1024 131073 19", "5 1024 5242883 22" }, sent);
    }

    [Fact]
    public void StudioAnswersComeBack()
    {
        SPLGeneralPlugin plugin = new SPLGeneralPlugin();
        Module1.spl_plugin(&plugin);
        answer = 42;
        Assert.Equal(42, Module1.spl_options(2, 0));
        // The address travels in a 32-bit message result, so the string lies below 2 GB.
        IntPtr folder = mmap(new IntPtr(0x10000000), (UIntPtr)4096, 3, 0x22, -1, IntPtr.Zero);
        Marshal.Copy(new byte[] { 67, 58, 92, 83, 0 }, 0, folder, 5);
        // The studio's answer becomes the mapped address, which spl_studio_install_folder is
        // expected to read back as a string.
        answer = (int)folder;
        Assert.Equal("C:\\S", new string(Module1.spl_studio_install_folder()));
    }

    [Fact]
    public void SettingWrittenReadsBackAndMissingKeyGivesDefault()
    {
        sbyte* file = Ansi(Path.GetTempFileName());
        sbyte* buffer = stackalloc sbyte[64];
        Module1.WritePrivateProfileStringA(Ansi("Main"), Ansi("Volume"), Ansi("80"), file);
        // The lookup must ignore the case of section and key and return the copied length, 2.
        Assert.Equal(2u, Module1.GetPrivateProfileString(Ansi("main"), Ansi("volume"), Ansi("0"), buffer, 64, file));
        Assert.Equal("80", new string(buffer));
        Module1.GetPrivateProfileString(Ansi("Main"), Ansi("Missing"), Ansi("none"), buffer, 64, file);
        Assert.Equal("none", new string(buffer));
    }

    [Fact]
    public void MarshalStringReplacesTextAndLength()
    {
        std.str str = new std.str();
        Module1.MarshalString(&str, "longer");
        // The shorter second value checks that both length and text are replaced rather than left
        // over from the longer one.
        Module1.MarshalString(&str, "abc");
        Assert.Equal(3u, str.length);
        Assert.Equal("abc", new string(str.text));
    }
}
