/*
 * Three alignments; Left is 0 and therefore the default value.
 */
namespace FensaLia.Nodes;

public enum Alignment
{
    Left,
    Center,
    Right
}
