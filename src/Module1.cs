using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

#region Модуль плагина
internal partial class Module1
{
    // Сообщение, через которое студия принимает команды плагина
    const uint WM_USER = 1024;

    /// <summary>
    /// Читает строку из INI-файла (ANSI-вариант функции Windows).
    /// </summary>
    internal static unsafe uint GetPrivateProfileString(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpReturnedString, uint nSize, sbyte* lpFileName)
    {
        return GetPrivateProfileStringA(lpAppName, lpKeyName, lpDefault, lpReturnedString, nSize, lpFileName);
    }

    /// <summary>
    /// Запуск плагина: запоминает структуру плагина и запускает движок.
    /// </summary>
    internal static unsafe void PluginInit()
    {
        // The plugin structure is stored before the engine starts, so commands already have a
        // target window.
        spl_plugin(m_plugin);
        engine_start();
    }

    /// <summary>
    /// Показывает главное окно или выносит его на передний план, если оно уже открыто.
    /// </summary>
    internal static void ShowMainForm()
    {
        if (Window.main == null)
        {
            Window.main = new gen_airlite.mForm();
            // Application.Run blocks until the window closes. Clearing it afterwards lets the next
            // call open a new window.
            Application.Run(Window.main);
            Window.main = null;
        }
        else
        {
            Window.main.BringToFront();
        }
    }

    /// <summary>
    /// Завершение плагина: останавливает движок и освобождает структуру плагина.
    /// </summary>
    internal static unsafe void PluginQuit()
    {
        // The engine is stopped before the plugin structure it was started with is freed.
        engine_stop();
        free(m_plugin);
    }

    /// <summary>
    /// Переводит управляемую строку в ANSI и записывает её в строку назначения.
    /// </summary>
    internal static unsafe void MarshalString(std.str* outStr, string str)
    {
        IntPtr ansi = Marshal.StringToHGlobalAnsi(str);
        sbyte* text = (sbyte*)ansi.ToPointer();
        sbyte* end = text;
        while (*end != 0)
        {
            end++;
        }
        // The length does not include the terminating zero. The ANSI buffer is freed only after assign
        // has used it.
        assign(outStr, text, (uint)(end - text));
        Marshal.FreeHGlobal(ansi);
    }

    /// <summary>
    /// Отправляет команду окну студии. Возвращает -1, если плагин не подключён.
    /// </summary>
    static unsafe int SendToStudio(uint data, int command)
    {
        if (mSPLGeneralPlugin == null)
        {
            // A result of -1 is returned without sending anything. For spl_options this looks like
            // any other -1 result.
            return -1;
        }
        // The packed data goes as wParam and the command number as lParam. SendMessage waits until
        // the studio window has handled the message.
        return SendMessageA(mSPLGeneralPlugin->hwndParent, WM_USER, data, command);
    }

    internal static unsafe void spl_plugin(SPLGeneralPlugin* plugin)
    {
        mSPLGeneralPlugin = plugin;
    }

    internal static void spl_exit_studio()
    {
        SendToStudio(0u, 1);
    }

    internal static void spl_append_playlist(int data)
    {
        SendToStudio((uint)data, 10);
    }

    internal static unsafe void spl_insert_file(FileStruct* mFile)
    {
        SendToStudio((uint)mFile, 11);
    }

    internal static void spl_play_file(int data)
    {
        SendToStudio((uint)data, 12);
    }

    internal static void spl_stop_play(int data)
    {
        SendToStudio((uint)data, 13);
    }

    internal static void spl_next_track(int data)
    {
        SendToStudio((uint)data, 14);
    }

    internal static void spl_pause_play(int data)
    {
        SendToStudio((uint)data, 15);
    }

    internal static void spl_automate_button(int data)
    {
        SendToStudio((uint)data, 16);
    }

    internal static void spl_mic_button(int data)
    {
        SendToStudio((uint)data, 17);
    }

    internal static void spl_line_in_button(int data)
    {
        SendToStudio((uint)data, 18);
    }

    internal static void spl_play_predefined_cart(short bank, short slot)
    {
        // The bank goes in the low 16 bits and the slot in the high 16 bits. For example, slot 2
        // and bank 1 give 0x00020001. The same packing is used for player volume and for options.
        SendToStudio((uint)(slot << 16 | bank), 19);
    }

    internal static unsafe void spl_play_filename_in_cartplayer(sbyte* filename)
    {
        // Only the pointer is passed, so the string must stay valid until SendMessage returns.
        SendToStudio((uint)filename, 20);
    }

    internal static unsafe void spl_run_script_file(sbyte* filename)
    {
        SendToStudio((uint)filename, 21);
    }

    internal static void spl_set_player_volume(short player, short volume)
    {
        SendToStudio((uint)(volume << 16 | player), 22);
    }

    internal static void spl_reload_search_tracks()
    {
        SendToStudio(0u, 23);
    }

    internal static void spl_output_track_info(int data)
    {
        SendToStudio((uint)data, 26);
    }

    internal static int spl_options(short options, short rw_data)
    {
        return SendToStudio((uint)(rw_data << 16 | options), 36);
    }

    internal static void spl_clear_playlist_delete_track(int data)
    {
        SendToStudio((uint)data, 101);
    }

    internal static void spl_select_track(int data)
    {
        SendToStudio((uint)data, 121);
    }

    internal static unsafe sbyte* spl_studio_install_folder()
    {
        // The message result is read as the address of an ANSI string in the studio's memory. It
        // is only read here and never freed.
        return (sbyte*)SendToStudio(0u, 335);
    }

    internal static void spl_track_checkbox(int data)
    {
        SendToStudio((uint)data, 28);
    }

    internal static void spl_track_preview()
    {
        SendToStudio(0u, 29);
    }

    internal static void spl_navigation(int data)
    {
        SendToStudio((uint)data, 38);
    }

    // Подключение внешних библиотек
    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    static extern int SendMessageA(IntPtr hWnd, uint Msg, uint wParam, int lParam);

    /// <summary>
    /// The ANSI entry points take null-terminated 8-bit strings, which matches the sbyte pointers.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    internal static extern unsafe int WritePrivateProfileStringA(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpString, sbyte* lpFileName);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    internal static extern unsafe uint GetPrivateProfileStringA(sbyte* lpAppName, sbyte* lpKeyName, sbyte* lpDefault, sbyte* lpReturnedString, uint nSize, sbyte* lpFileName);

    /// <summary>
    /// This free comes from the C runtime, so it is meant for memory that runtime allocated.
    /// </summary>
    [DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern unsafe void free(void* ptr);
}
#endregion
