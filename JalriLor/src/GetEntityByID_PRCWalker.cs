/// <summary>
/// A PRCWalker subclass whose constructor just runs the base constructor.
/// </summary>
class GetEntityByID_PRCWalker : PRCWalker
{
    unsafe public GetEntityByID_PRCWalker() : base()
    {
    }
}
