namespace sdoc_lib.Models
{
    /// <summary>
    /// Kinds of model, the values the DataManagers return from GetModelType.
    /// </summary>
    public static class ModelInfoType
    {
        public const int Users = 0;
        public const int ModelWithInterval = 1;
        public const int ModelWithoutInterval = 2;
        public const int Properties = 3;
    }
}
