/*
 * Event arguments carrying one settable file path, null until assigned.
 */
using System;

namespace Seldavex.Mobile
{
  public class FullscreenImageEventArgs : EventArgs
  {
    public string FilePath { get; set; }
  }
}
