namespace Core
{
    /// <summary>
    /// Индикатор хода долгой операции (строка состояния главного окна): начало с заголовком, процент, конец.
    /// </summary>
    public interface IProgress
    {
        void BeginProgressBar(string title);

        void DoProgressBar(double percentage);

        void EndProgressBar();
    }
}
