using System;

namespace gen_airlite
{
    // Точка входа, через которую студия вызывает init, config и quit плагина
    public static class Plugin
    {
        /// <summary>
        /// Создаёт структуру плагина с окном студии и запускает плагин.
        /// </summary>
        public static unsafe void Init(IntPtr hwndParent)
        {
            Module1.m_plugin = (SPLGeneralPlugin*)Module1.malloc((UIntPtr)sizeof(SPLGeneralPlugin));
            Module1.m_plugin->hwndParent = hwndParent;
            Module1.PluginInit();
        }

        /// <summary>
        /// Показывает главное окно по кнопке настройки в студии.
        /// </summary>
        public static void Config()
        {
            Module1.ShowMainForm();
        }

        /// <summary>
        /// Завершает плагин при закрытии студии.
        /// </summary>
        public static void Quit()
        {
            Module1.PluginQuit();
        }
    }
}
