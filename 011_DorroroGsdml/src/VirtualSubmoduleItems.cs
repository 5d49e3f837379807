using System.Collections.Generic;


namespace Dorroro.Gsdml
{
    /// <summary>
    /// Information about virtual submodules which are connected with the module.
    /// </summary>
    public class VirtualSubmoduleItems
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualSubmoduleItems"/> class.
        /// </summary>
        public VirtualSubmoduleItems()
        {
            // Strings start empty rather than null. SubmoduleIdentNumber is not set here and stays
            // null.
            this.Id = string.Empty;
            this.OrderNumber = string.Empty;
            this.ModuleName = string.Empty;
            this.Items = new List<VirtualSubmoduleItem>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualSubmoduleItems"/> class.
        /// </summary>
        /// <param name="id">Id of the item.</param>
        /// <param name="orderNumber">OrderNumber of the item.</param>
        /// <param name="moduleName">ModuleName of the item.</param>
        /// <param name="submoduleIdentNumber">Ident number of the submodule.</param>
        public VirtualSubmoduleItems(string id, string orderNumber, string moduleName, string submoduleIdentNumber)
            : this()
        {
            // Chaining to the default constructor creates Items. The arguments may overwrite the
            // empty strings with null.
            this.Id = id;
            this.OrderNumber = orderNumber;
            this.ModuleName = moduleName;
            this.SubmoduleIdentNumber = submoduleIdentNumber;
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the OrderNumber.
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Gets or sets the ModuleName.
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// Gets or sets the ext module ident number.
        /// </summary>
        public string SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        public List<VirtualSubmoduleItem> Items { get; set; }
       
        #endregion
    }


    /// <summary>
    /// Items that can be fitted in this slot.
    /// </summary>
    public class VirtualSubmoduleItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualSubmoduleItem"/> class.
        /// </summary>
        public VirtualSubmoduleItem()
        {
            // SubmoduleIdentNumber and FixedInSubslots are not set here and stay null.
            this.Id = string.Empty;
            this.OrderNumber = string.Empty;
            this.ModuleName = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualSubmoduleItem"/> class.
        /// </summary>
        /// <param name="id">Id of the item.</param>
        /// <param name="orderNumber">OrderNumber of the item.</param>
        /// <param name="moduleName">ModuleName of the item.</param>
        /// <param name="submoduleIdentNumber">Ident number of the submodule.</param>
        public VirtualSubmoduleItem(string id, string orderNumber, string moduleName, string submoduleIdentNumber)
        {
            // Does not chain to the default constructor. Values are stored as given, including
            // null, and FixedInSubslots stays null.
            this.Id = id;
            this.OrderNumber = orderNumber;
            this.ModuleName = moduleName;
            this.SubmoduleIdentNumber = submoduleIdentNumber;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualSubmoduleItem"/> class.
        /// </summary>
        /// <param name="id">Id of the item.</param>
        /// <param name="orderNumber">OrderNumber of the item.</param>
        /// <param name="moduleName">ModuleName of the item.</param>
        /// <param name="submoduleIdentNumber">Ident number of the submodule.</param>
        /// <param name="fixedInSubslots">Subslots that the item is fit into.</param>
        public VirtualSubmoduleItem(string id, string orderNumber, string moduleName, string submoduleIdentNumber, string fixedInSubslots)
            : this(id, orderNumber, moduleName, submoduleIdentNumber)
        {
            // Kept as one string exactly as passed, not split into subslot numbers.
            this.FixedInSubslots = fixedInSubslots;
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the OrderNumber.
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Gets or sets the ModuleName.
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// Gets or sets the ext module ident number.
        /// </summary>
        public string SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Gets or sets the FixedInSubslots.
        /// </summary>
        public string FixedInSubslots { get; set; }
        #endregion
    }
}
