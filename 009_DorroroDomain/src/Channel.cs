namespace Dorroro.Domain
{
    using System;
    using Dorroro.Domain.Base;

    /// <summary>
    /// A channel of a module with its tag, type, address and comment from an engineering project.
    /// </summary>
    [Serializable]
    public class Channel : NotifyPropertyChanged
    {
        public Channel()
        {
            this.Name = string.Empty;
            this.TagName = string.Empty;
            this.DataType = string.Empty;
            this.LogicalAddress = string.Empty;
            this.Comment = string.Empty;
        }

        public int Number { get; set; }

        public string Name { get; set; }

        public string TagName { get; set; }

        public string DataType { get; set; }

        public string LogicalAddress { get; set; }

        public string Comment { get; set; }
    }
}
