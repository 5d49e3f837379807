/*
 * Extends ButtonWithImage with a localized Title, an IsProfessional flag, an AdditionalContent
 * string and a collection of TranslationData items. All of them are dependency properties that the
 * class only stores for bindings or a template. The constructor gives each instance its own Items
 * collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Velteza.UI.Common.Localization;

namespace Dorroro.Gui.Common.Controls
{
    public class DescriptionButton : ButtonWithImage
    {
        /// <summary>
        /// The metadata has no default, so Title starts as null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
                                                                                             typeof(TranslationData),
                                                                                             typeof(DescriptionButton),
                                                                                             new FrameworkPropertyMetadata());

        public static readonly DependencyProperty IsProfessionalProperty = DependencyProperty.Register(
            "IsProfessional", typeof(bool), typeof(DescriptionButton),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// AdditionalContent likewise starts as null, not as an empty string.
        /// </summary>
        public static readonly DependencyProperty AdditionalContentProperty = DependencyProperty.Register(
            "AdditionalContent", typeof(string), typeof(DescriptionButton),
            new FrameworkPropertyMetadata());

        /// <summary>
        /// The default collection in this metadata is created once, when the class is set up, and
        /// every instance that still uses the default would share it. The constructor replaces it
        /// so that doesn't happen.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items",
                                                                                              typeof(
                                                                                                  ObservableCollection
                                                                                                  <TranslationData>),
                                                                                              typeof(DescriptionButton),
                                                                                              new FrameworkPropertyMetadata(new ObservableCollection<TranslationData>()));

        public DescriptionButton()
        {
            // SetCurrentValue sets this instance's own empty collection without counting as a
            // local value. A binding, style or XAML assignment of Items can still take over.
            SetCurrentValue(ItemsProperty, new ObservableCollection<TranslationData>());
        }

        public TranslationData Title
        {
            get { return (TranslationData)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsProfessional
        {
            get { return (bool)GetValue(IsProfessionalProperty); }
            set { SetValue(IsProfessionalProperty, value); }
        }

        public string AdditionalContent
        {
            get { return (string)GetValue(AdditionalContentProperty); }
            set { SetValue(AdditionalContentProperty, value); }
        }

        /// <summary>
        /// Because the collection is observable, adding or removing items is visible to bindings
        /// without replacing the property. Assigning a new collection goes through SetValue and
        /// raises a property change.
        /// </summary>
        public ObservableCollection<TranslationData> Items
        {
            get { return (ObservableCollection<TranslationData>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
    }
}
