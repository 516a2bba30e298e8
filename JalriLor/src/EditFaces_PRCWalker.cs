/*
 * Declares an EditFaces walker deriving from PRCWalker, with a string-keyed bool lookup field.
 */
using System.Collections.Generic;

class EditFaces_PRCWalker : PRCWalker
{
    System.Collections.Generic.Dictionary<string, bool> facesToEditLookup;

    unsafe public EditFaces_PRCWalker() : base()
    {
    }
}
