/*
 * A serializable outcome where, by declaration order, Ok is 0, Critical is 1 and Failed is 2.
 */
using System;

namespace Sinetplan.Domain.ReportObjects {
  [Serializable]
  public enum ResultEnum {
    Ok,
    Critical,
    Failed
  }
}
