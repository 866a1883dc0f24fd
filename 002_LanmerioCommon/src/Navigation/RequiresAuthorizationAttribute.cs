/*
 * Marker attribute; BaseNavigationService sends unauthorized users to sign-in first.
 */
using System;

namespace Lanmerio.Common.Navigation;

public class RequiresAuthorizationAttribute : Attribute
{
    
}
