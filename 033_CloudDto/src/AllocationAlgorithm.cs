/*
 * Lists the allocation algorithms with explicit numbers, so stored values stay fixed if members
 * are reordered.
 */
namespace Cloud.Dto
{
    public enum AllocationAlgorithm
    {
        WeightBrutto = 0,
        Cost = 2,
        Table = 3
    }
}
