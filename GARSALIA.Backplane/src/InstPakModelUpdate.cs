/*
 * Carries instrument model transforms; both connector queues list it as latest-only.
 */
using System.Collections.Generic;
using GARSALIA.Core;
namespace GARSALIA.Backplane;

public class InstPakModelUpdate : InstPak
{
    public List<NTransform> transforms;
}
