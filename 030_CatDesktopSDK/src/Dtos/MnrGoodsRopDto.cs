using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Rows returned by IMNRService.GetGoodsRop. EndDate may be null.
    /// </summary>
    public class MnrGoodsRopDto
    {
        public string GroupCode { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
