/*
 * Base for all status objects, holding the key, category, severity and creation time, with
 * equality by key and type.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects
{
  [Serializable]
  public abstract class StatusObject
  {
    protected StatusObject(Category category, Severity severity, BfKey objectKey)
    {
      ObjectKey = objectKey;
      Category = category;
      Severity = severity;
    }

    public BfKey ObjectKey { get; }
    public Category Category { get; }
    public Severity Severity { get; }
    /// <summary>
    /// Captured as local time when the object is constructed. It is not part of equality or the
    /// hash.
    /// </summary>
    public DateTime Time { get; } = DateTime.Now;
    public virtual bool PopMessage { get { return false; } }

    /// <summary>
    /// Equality is decided by comparing GetHashCode results, so it rests on the key and the runtime
    /// type only.
    /// </summary>
    public override bool Equals(object obj)
    {
      var so = obj as StatusObject;
      return so != null && so.GetHashCode() == GetHashCode();
    }

    /// <summary>
    /// Without a key, every instance of one type shares the type's hash. With a key, 7 * 13 binds
    /// first: the key hash is XORed with 91, multiplied by 13, then XORed with the type hash.
    /// </summary>
    public override int GetHashCode()
    {
      if (ObjectKey == null)
      {
        return GetType().GetHashCode();
      }
      return ((ObjectKey.GetHashCode() ^ 7 * 13) * 13) ^ GetType().GetHashCode();
    }

    /// <summary>
    /// Keyless objects fall back to object.ToString, which gives the type's full name.
    /// </summary>
    public override string ToString()
    {
      if (ObjectKey == null)
      {
        return base.ToString();
      }
      return string.Format("severity='{0}', category='{1}', time='{2}', key='{3}'",
          Severity, Category, Time, ObjectKey);
    }
  }
}
