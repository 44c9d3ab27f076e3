/*
 * Node sort orders; None is 0 and therefore the default value.
 */
namespace FensaLia.Nodes;

public enum SortFunction
{
    None,
    Layer,
    YPos,
    AddOrder,
    TextureId,
    ReverseAddOrder
}
