/*
 * A two-value enum and a struct pairing a string with an index and a float.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Broker.GTD;

public enum G5X
{
  G50,
  G54
}

public struct GnumToIndex
{
  public string Gnum;

  public int Index;

  public float Fin;
}
