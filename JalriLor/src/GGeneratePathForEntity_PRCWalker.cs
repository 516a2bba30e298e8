/// <summary>
/// A PRCWalker subclass whose constructor does nothing beyond running the base constructor.
/// </summary>
class GGeneratePathForEntity_PRCWalker : PRCWalker
{
    unsafe public GGeneratePathForEntity_PRCWalker() : base()
    {
    }
}
