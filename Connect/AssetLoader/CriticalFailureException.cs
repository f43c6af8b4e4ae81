/*
 * Declares an exception type that carries nothing beyond what Exception already provides.
 */
using System;

namespace Connect.AssetLoader
{
  public class CriticalFailureException : Exception {}
}
