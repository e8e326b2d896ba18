using System.Windows.Forms;

namespace gen_airlite
{
    // Главное окно плагина
    internal class mForm : Form
    {
        /// <summary>
        /// Создаёт главное окно с заголовком плагина.
        /// </summary>
        public mForm()
        {
            Text = "gen_airlite";
        }
    }
}
