/*
 * Event data for a change of selected page; it carries the exception given at construction,
 * read-only, as CancelException.
 */
using System;

namespace Broker;

public delegate void SelectedPageChangedHandler(object sender, SelectedPageChangedEventArgs e);

public class SelectedPageChangedEventArgs
{
  public SelectedPageChangedEventArgs(Exception cancelException)
  {
    this.CancelException = cancelException;
  }

  public Exception CancelException { get;  }
}
