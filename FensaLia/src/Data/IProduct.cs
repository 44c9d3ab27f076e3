/*
 * Read-only view of a product: id, cost text, amount, extra and a currency byte.
 */
namespace FensaLia.Data;

public interface IProduct
{
    string Id { get; }
    string CostString { get; }
    int Amount { get; }
    int Extra { get; }
    byte Currency { get; }
}
