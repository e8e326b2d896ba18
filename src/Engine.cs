using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe SPLGeneralPlugin* m_plugin;
    static unsafe SPLGeneralPlugin* mSPLGeneralPlugin;
    static Thread engine;

    /// <summary>
    /// Заменяет содержимое строки копией length байт с завершающим нулём и освобождает прежний текст.
    /// </summary>
    internal static unsafe void assign(std.str* str, sbyte* text, uint length)
    {
        sbyte* copy = (sbyte*)malloc((UIntPtr)(length + 1));
        Buffer.MemoryCopy(text, copy, length + 1, length);
        copy[length] = 0;
        free(str->text);
        str->text = copy;
        str->length = length;
    }

    /// <summary>
    /// Запускает движок: поток интерфейса плагина, который держит главное окно открытым.
    /// </summary>
    internal static void engine_start()
    {
        engine = new Thread(ShowMainForm);
        engine.SetApartmentState(ApartmentState.STA);
        engine.Start();
    }

    /// <summary>
    /// Останавливает движок: закрывает главное окно в его потоке и ждёт конца потока движка.
    /// </summary>
    internal static void engine_stop()
    {
        gen_airlite.mForm closed = null;
        // The window may not have its handle yet, so the close is retried.
        while (!engine.Join(50) || Window.main != null)
        {
            gen_airlite.mForm form = Window.main;
            if (form != null && form != closed && form.IsHandleCreated)
            {
                form.BeginInvoke(new MethodInvoker(form.Close));
                closed = form;
            }
        }
    }

    [DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe void* malloc(UIntPtr size);
}
