/*
 * Keeps remoting leases alive: each renewal request extends the lease by a year.
 */
using System;
using System.Diagnostics;
using System.Runtime.Remoting.Lifetime;

namespace JalvoRio.PowerPointAddIn {
  public class ResourceSponsor : MarshalByRefObject, ISponsor {
    public TimeSpan Renewal(ILease lease) {
      Trace.TraceInformation("Renew lease for object");
      return TimeSpan.FromDays(365);
    }

    public override Object InitializeLifetimeService() {
      // A null lifetime service keeps the sponsor itself from expiring.
      return null;
    }
  }
}
