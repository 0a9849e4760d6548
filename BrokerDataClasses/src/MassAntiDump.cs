using System.Windows;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ответ на вопрос о массовом выборе антидемпинговой пошлины (текст вопроса). Свой тип делегата, а не
    /// Func&lt;string, MessageBoxResult&gt;: поле такого типа UIService загружается и без WPF.
    /// </summary>
    public delegate MessageBoxResult MassAntiDump(string message);
}
