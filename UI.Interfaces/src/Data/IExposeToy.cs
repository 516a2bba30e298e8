/*
 * A single method for any object that can hand back its underlying Toy.
 */
using GARSALIA.Data.Framework;

namespace UI.Interfaces.Data {
    public interface IExposeToy {
        Toy GetToy();
    }
}
