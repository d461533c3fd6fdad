namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// A container (file) with its organisation and contact person.
    /// </summary>
    public class Container
    {
        public int Id { get; set; }

        public Organisation Organisation { get; set; } = new Organisation();

        public Person Person { get; set; } = new Person();
    }
}
