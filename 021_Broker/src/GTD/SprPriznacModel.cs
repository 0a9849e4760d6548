/*
 * Holds an integer code and a description, storing a null description as empty, plus a separate
 * PriznacCode.
 */
namespace Broker.GTD
{
    class SprPriznacModel
    {
        public SprPriznacModel(int _code, string _des)
        {
            Code = _code;
            Description = _des ?? "";
        }

        public int Code { get; set; }
        public string Description { get; set; }
        public string PriznacCode { get; set; }
    }
}
