/*
 * Holds one string constant naming an upstream connections object.
 */
using System;

namespace Melmedex.AUTODYN.DataModel
{
    public class DataEntityInternal
    {
        public const String UpstreamConnectionsObject = "MelvirenAUTODYNDataModelConnectionsUpstreamConnections";
    }
}
