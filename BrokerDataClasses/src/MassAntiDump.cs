using System.Windows;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ответ на вопрос о массовом выборе антидемпинговой пошлины (текст вопроса).
    /// </summary>
    public delegate MessageBoxResult MassAntiDump(string message);
}
