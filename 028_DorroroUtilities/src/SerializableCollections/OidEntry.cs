/*
 * Holds one named OID with a free-text note and an SnmpEntryType hint. Each setter stores the new
 * value and then raises PropertyChanged with the property's name, even when the value is
 * unchanged, so bound views refresh on every assignment.
 */
using System.ComponentModel;

namespace Dorroro.Utilities.SerializableCollections
{
	public class OidEntry : INotifyPropertyChanged
	{
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
				this.OnPropertyChanged("Name");
			}
		}

		public string Oid
		{
			get
			{
				return this.oid;
			}
			set
			{
				this.oid = value;
				this.OnPropertyChanged("Oid");
			}
		}

		public string Note
		{
			get
			{
				return this.note;
			}
			set
			{
				this.note = value;
				this.OnPropertyChanged("Note");
			}
		}

		public SnmpEntryType InterpretationHint
		{
			get
			{
				return this.interpretationHint;
			}
			set
			{
				this.interpretationHint = value;
				this.OnPropertyChanged("InterpretationHint");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invocation.
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private string name;

		private string oid;

		private string note;

		private SnmpEntryType interpretationHint;
	}
}
