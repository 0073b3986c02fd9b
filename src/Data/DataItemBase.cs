/*
 * Declares an empty base type that has only a parameterless constructor.
 */
namespace Common.Data
{
    public class DataItemBase
    {
        public DataItemBase()
        {
        }
    }
}
