using System;
using System.Threading;
using gen_airlite;
using Xunit;

// One class, so that the tests of Module1's static state never run side by side.
public unsafe class PluginTests
{
    static mForm WaitForWindow(mForm old)
    {
        while (CClass.cf == null || CClass.cf == old || !CClass.cf.IsHandleCreated)
        {
            Thread.Sleep(20);
        }
        return CClass.cf;
    }

    static Thread Config()
    {
        Thread thread = new Thread(Module1.ShowMainForm);
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return thread;
    }

    [Fact]
    public void ConfigOpensOneMainWindowAndANewOneAfterItCloses()
    {
        Thread first = Config();
        mForm window = WaitForWindow(null);
        Assert.True(Config().Join(5000));
        window.Invoke(new Action(window.Close));
        first.Join();
        Assert.Null(CClass.cf);
        Config();
        mForm next = WaitForWindow(window);
        next.Invoke(new Action(next.Close));
    }

    [Fact]
    public void MarshalStringReplacesTextAndLength()
    {
        std.p str = new std.p();
        Module1.MarshalString(&str, "longer");
        Module1.MarshalString(&str, "abc");
        Assert.Equal(3u, str.length);
        Assert.Equal("abc", new string(str.text));
    }
}
