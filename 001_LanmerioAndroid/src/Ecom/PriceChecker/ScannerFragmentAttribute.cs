/*
 * Declares an empty attribute class with no members or usage restrictions.
 */
using System;

namespace Lanmerio.Android.Ecom.PriceChecker;

public class ScannerFragmentAttribute : Attribute
{
}
