namespace CommonLib
{
    public partial class ProgressWindow
    {
        /// <summary>
        /// Ход операции в процентах (0-100), как его сообщают страницы товаров.
        /// </summary>
        public void DoProgressBar(double percentage)
        {
            SetValue(percentage);
        }
    }
}
