namespace JallaLin.Helpers
{
    /// <summary>
    /// An item of a ConditionalEventTriggerCollection; nothing sets or reads one yet.
    /// </summary>
    public class ConditionalEventTrigger
    {
    }
}
