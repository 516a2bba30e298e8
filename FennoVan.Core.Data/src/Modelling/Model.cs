/*
 * A Model's geometry hangs from its Root link and that link's children.
 */
using System;
using FennoVan.Core.Data.Modelling.Components;

namespace FennoVan.Core.Data.Modelling;

[Serializable]
public class Model : Item
{
    public Link Root { get; set; }
}
