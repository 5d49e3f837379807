/*
 * Script outcome as a traffic-light rating, with Unknown as the default.
 */
using System;

namespace Sinetplan.Domain
{
  [Serializable]
  public enum ScriptResult
  {
    Unknown,
    Green,
    Yellow,
    Red
  }
}
