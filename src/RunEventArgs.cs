/*
 * Carries an event's kind string, which Run compares with "Correct Outgoing", plus the packet,
 * tube and extra data as objects.
 */
using System;

public class RunEventArgs
{
    public string Type { get; set; }
    public object Package { get; set; }
    public object Tube { get; set; }
    public object Extra { get; set; }

    public RunEventArgs(string type, object package = null, object tube = null, object extra = null)
    {
        this.Type = type;
        this.Package = package;
        this.Tube = tube;
        this.Extra = extra;
    }

}
