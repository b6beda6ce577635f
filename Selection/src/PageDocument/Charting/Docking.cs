/*
 * Names four docking sides, with lower-case aliases holding the same values.
 */
namespace PageDocument.Charting
{
  public enum Docking
  {    
    Top,
    Right,
    Bottom,
    Left,
    top = Top, right = Right, bottom = Bottom, left = Left
  }
}
