/*
 * Holds two optional integer coefficients and the date they apply to.
 */
using System;

namespace Obviria.BusinessObjects;

public class TideCoef {
    public int? Coef1 { get; set; }
    public int? Coef2 { get; set; }
    public DateTime Date { get; set; }
}
