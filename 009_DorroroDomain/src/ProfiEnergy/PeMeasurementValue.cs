/*
 * Represents one measured quantity with its identifier, untyped value, name, category,
 * subcategory, unit and data type, raising a property-changed event from each typed setter. XML
 * output uses an ID attribute and separate string elements for name, category and subcategory,
 * while the typed Name and Category and the category-based scanner view are excluded from XML.
 * ToString builds a display label from the subcategory or category description plus the name.
 */
namespace Dorroro.Domain.ProfiEnergy
{
    using Dorroro.Domain.Base;
    using Velteza.Common.Extensions;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class PeMeasurementValue : NotifyPropertyChanged, IPeMeasurementValue
    {
        private ushort id;
        /// <summary>
        /// Typed as object, so any measured value can be stored; DataType is kept separately and
        /// nothing here checks that the two agree.
        /// </summary>
        private object value;
        private string name;
        private MeasurementCategoryEnum category;
        private MeasurementSubCategoryEnum subCategory;
        private MeasurementUnitEnum units;
        private MeasurementDataTypeEnum dataType;

        [XmlAttribute("ID")]
        public ushort Id
        {
            get => this.id;

            set
            {
                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        public object Value
        {
            get => this.value;

            set
            {
                this.value = value;
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Stored apart from the field behind Name; no code in this class copies between them, so
        /// setting one leaves the other unchanged.
        /// </summary>
        [XmlElement("Name")]
        public string NameString { get; set; }

        [XmlIgnore]
        public string Name
        {
            get => this.name;

            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        [XmlElement("Category")]
        public string CategoryString { get; set; }

        [XmlIgnore]
        public MeasurementCategoryEnum Category
        {
            get => this.category;

            set
            {
                this.category = value;
                this.OnPropertyChanged("Category");
            }
        }

        [XmlIgnore]
        public ScannerMeasurementCategoryEnum ScannerCategory
        {
            // Converts by underlying number, not by member name, so a category maps to its
            // counterpart only when both enums share numbering.
            get => (ScannerMeasurementCategoryEnum)this.Category;

            set => this.Category = (MeasurementCategoryEnum)value;
        }

        [XmlElement("SubCategory")]
        public string SubCategoryString { get; set; }

        [XmlIgnore]
        public MeasurementSubCategoryEnum SubCategory
        {
            get => this.subCategory;

            set
            {
                this.subCategory = value;
                this.OnPropertyChanged("SubCategory");
            }
        }

        public ScannerMeasurementSubCategoryEnum ScannerSubCategory
        {
            // Same numeric cast as ScannerCategory; setting it goes through SubCategory and so
            // raises that property's event.
            get => (ScannerMeasurementSubCategoryEnum)this.SubCategory;

            set => this.SubCategory = (MeasurementSubCategoryEnum)value;
        }

        public MeasurementUnitEnum Units
        {
            get => this.units;

            set
            {
                this.units = value;
                this.OnPropertyChanged("Units");
            }
        }

        public MeasurementDataTypeEnum DataType
        {
            get => this.dataType;

            set
            {
                this.dataType = value;
                this.OnPropertyChanged("DataType");
            }
        }

        public override string ToString()
        {
            // This initial value is always replaced by one of the two branches.
            var measurementValue = string.Empty;

            // Prefers the subcategory description and falls back to the category only when the
            // subcategory is None. For example, this gives "Phase Voltage: L1" rather than
            // "Voltage: L1".
            if (this.subCategory != MeasurementSubCategoryEnum.None)
            {
                // Name and name read the same field; a null name leaves the label ending in a
                // colon and space, because concatenating null adds nothing.
                measurementValue = this.subCategory.GetDescription() + ": " + this.Name;
            }
            else
            {
                measurementValue = this.category.GetDescription() + ": " + this.name;
            }

            return measurementValue;
        }
    }
}
