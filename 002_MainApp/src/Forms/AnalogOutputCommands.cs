using System.Windows;
using System.Windows.Input;

namespace MainApp.Forms
{
    /// <summary>
    /// Команды, привязываемые к наборам элементов управления аналогового выхода
    /// </summary>
    public static class AnalogOutputCommands
    {
        /// <summary>
        /// Установить фиксированное значение аналогового выхода
        /// </summary>
        public static readonly RoutedUICommand SetFixedSource = new RoutedUICommand("Установить фиксированное значение аналогового выхода", "SetFixedSource", typeof(Lora_Gateway_D_Form));

        /// <summary>
        /// Установить заданное значение аналогового выхода
        /// </summary>
        public static readonly RoutedUICommand SetSettedSource = new RoutedUICommand("Установить заданное значение аналогового выхода", "SetSettedSource", typeof(Lora_Gateway_D_Form));

        /// <summary>
        /// Отменить фиксированное значение аналогового выхода
        /// </summary>
        public static readonly RoutedUICommand DisableFixedSource = new RoutedUICommand("Отменить фиксированное значение аналогового выхода", "DisableFixedSource", typeof(Lora_Gateway_D_Form));
    }
}
