/*
 * Holds the list of top SLB servers read from config; Init replaces a missing list with an empty
 * one.
 */
using System.Collections.Generic;

public class ApplicationConfig
{
    public ApplicationConfig()
    {

    }
    public List<TopSLBServerConfig> topSLBServers { get; set; }

    public void Init()
    {
        if (topSLBServers == null)
        {
            topSLBServers = new List<TopSLBServerConfig>();
        }
    }
}
