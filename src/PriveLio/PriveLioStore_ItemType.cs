/*
 * Price and item kinds for the store, each enum holding the values zero and one.
 */
namespace PriveLio{

    public enum PriceType
    {
        Cash = 0,
        Action = 1,
    }

    public enum ItemType
    {
        Cash2Item = 0,
        Action2Item = 1,
    }
}
