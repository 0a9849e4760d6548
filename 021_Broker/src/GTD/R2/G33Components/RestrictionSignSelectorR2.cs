namespace Broker.GTD.R2.G33Components
{
    /// <summary>
    /// Признаки ограничений товара второй редакции ДТ (записываются в RestrictionSign_r2).
    /// </summary>
    public class RestrictionSignSelectorR2 : Broker.CommonControls.RestrictionSignSelector
    {
        public RestrictionSignSelectorR2(string restrictionSign, bool isR2) : base(restrictionSign, isR2)
        {
        }
    }
}
