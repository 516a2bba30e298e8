/*
 * A drawn light: a visual item with four plain lighting values on top.
 */
using System;

namespace FennoVan.Core.Data.Lights
{
  [Serializable]
  public class Light : VisualItem
  {
    public double Attenuation { get; set; }
    public double Diffuse { get; set; }
    public double Specular { get; set; }
    public double Intensity { get; set; }
  }
}
