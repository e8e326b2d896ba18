using System;

// Структура плагина, которую студия и плагин делят между собой
internal struct SPLGeneralPlugin
{
    // The studio window that receives the plug-in's commands
    internal IntPtr hwndParent;
}

// Запись файла, которую студия получает по её адресу
internal unsafe struct FileStruct
{
    internal sbyte* filename;
}

namespace std
{
    // Строка в неуправляемой памяти: ANSI-текст с завершающим нулём и его длина
    internal unsafe struct str
    {
        internal sbyte* text;
        internal uint length;
    }
}

internal static class Window
{
    // The open main window, or null
    internal static gen_airlite.mForm main;
}
