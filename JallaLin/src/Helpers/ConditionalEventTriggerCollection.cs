/*
 * An empty, non-generic list of ConditionalEventTrigger items.
 */
using System.Collections.Generic;

namespace JallaLin.Helpers
{
    public class ConditionalEventTriggerCollection : List<ConditionalEventTrigger>
    {
    }
}
