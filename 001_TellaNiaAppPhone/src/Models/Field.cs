namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// One topic field of a right's behaviour.
    /// </summary>
    public class Field
    {
        public string Topic { get; set; } = "";
    }
}
