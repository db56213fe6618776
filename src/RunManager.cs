/*
 * Holds a list of runs, empty when created, and a current run.
 */
using System.Collections.Generic;


public class RunManager
{
    public List<Run> RunList { get; private set; }
    public Run CurrentRun { get; private set; }

    public RunManager()
    {
        RunList = new List<Run>();
    }
}
