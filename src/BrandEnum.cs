/*
 * Lists the brands, with Default as value 0.
 */
using System.Runtime;

namespace SolbeTro
{
    public enum BrandEnum
    {
        Default,
        GardaRix,
        Brarivan,
        BrarivanLite
    }
}
