/*
 * Names a subnet by Id and Name, both set empty by the constructor.
 */
namespace Dorroro.Common.Step7Import
{
    public class Step7Subnet
    {
        public Step7Subnet()
        {
            Name = string.Empty;
            Id = string.Empty;
        }

        public string Id { get; set; }

        public string Name { get; set; }
    }
}
