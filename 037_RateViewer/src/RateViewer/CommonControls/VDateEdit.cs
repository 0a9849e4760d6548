using DevExpress.Xpf.Editors;

namespace RateViewer.CommonControls
{
    /// <summary>
    /// Поле даты формы: DateEdit, значение - дата (EditValue).
    /// </summary>
    public class VDateEdit : DateEdit
    {
    }
}
