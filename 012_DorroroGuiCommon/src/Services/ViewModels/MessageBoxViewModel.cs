/*
 * View model behind a custom message box window. The constructors set the texts, the button
 * layout, the icon and the default button, plus optional extras: a warning line, email info, a
 * website link or a fail-safe block. Every bound property raises PropertyChanged only when its
 * value changes, except MessageImageSource, which raises it on every set. Each button command
 * first writes its MessageBoxResult into Result and then calls CloseMessageBox. CloseMessageBox
 * raises MessageBoxResultEvent, and the subscribed dialog reacts by closing. The button that was
 * pressed is therefore known only from Result, never from the event arguments.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Dorroro.Gui.Common.Services.Events;
using Velteza.Services.Email;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services.ViewModels;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.Gui.Common.Services.ViewModels
{
    public class MessageBoxViewModel : ViewModelBase
    {
        #region >> Declarations

        /// <summary>
        /// There is one default flag per button. The constructor calls SetButtonDefault once, so at
        /// most one of them becomes true.
        /// </summary>
        private bool isOkDefault;
        private bool isYesDefault;
        private bool isNoDefault;
        private bool isCancelDefault;
        private string title;
        private string message;
        private string okButtonText;
        private string cancelButtonText;
        private DorroroMessageButton buttonOption;
        private MessageBoxOptions options;
        private ICommand yesCommand;
        private ICommand noCommand;
        private ICommand cancelCommand;
        private ICommand okCommand;
        private ICommand closeCommand;
        private BitmapSource messageImageSource;
        /// <summary>
        /// showAgain is the value the user toggles and starts false. isShowAgainAvailable comes
        /// from the constructor's showAgain parameter.
        /// </summary>
        private bool showAgain;
        private bool isShowAgainAvailable;
        private bool showAgainInFooterArea;
        private string warningMessage;
        private bool isWarningVisible;
        private MessageBoxImage image;

        /// <summary>
        /// These fields are filled only by the fail-safe constructor; with any other constructor
        /// they stay null or false.
        /// </summary>
        private string failSafeTitle;
        private string failSafeMessage;
        private string failSafeQuestion;
        private bool isFailSafeVisible;
        private bool useFailSafe;

        private string yesButtonText;
        private string noButtonText;

        #endregion

        #region >> Constructors

        /// <summary>
        /// The base constructor; every other constructor chains into it before setting its own
        /// extras. Image is stored, and the icon bitmap is then built from the same value. The
        /// warning area is shown only for a non-empty warningMessage; the default "" gives false.
        /// </summary>
        public MessageBoxViewModel(string title, string message, DorroroMessageButton buttonOption, MessageBoxImage image, MessageBoxResult defaultResult,
            MessageBoxOptions options, bool showAgain, string warningMessage = "")
        {
            this.Title = title;
            this.Message = message;
            this.WarningMessage = warningMessage;
            this.IsWarningVisible = !string.IsNullOrEmpty(warningMessage);
            this.ButtonOption = buttonOption;
            this.Options = options;
            this.Image = image;
            this.SetImageSource(image);
            this.SetButtonDefault(defaultResult);
            // The showAgain argument decides whether the option is offered at all, not its initial
            // checked state.
            this.IsShowAgainAvailable = showAgain;
        }

        /// <summary>
        /// Sets EmailInfo after the full base setup.
        /// </summary>
        public MessageBoxViewModel(string title, string message, DorroroMessageButton buttonOption, MessageBoxImage image, MessageBoxResult defaultResult,
            MessageBoxOptions options, bool showAgain, EmailInfo emailInfo, string warningMessage = "")
            : this(title, message, buttonOption, image, defaultResult, options, showAgain, warningMessage)
        {
            this.EmailInfo = emailInfo;
        }

        /// <summary>
        /// Sets WebsiteUri after the full base setup.
        /// </summary>
        public MessageBoxViewModel(string title, string message, DorroroMessageButton buttonOption, MessageBoxImage image, MessageBoxResult defaultResult,
            MessageBoxOptions options, bool showAgain, Uri websiteUri, string warningMessage = "")
            : this(title, message, buttonOption, image, defaultResult, options, showAgain, warningMessage)
        {
            this.WebsiteUri = websiteUri;
        }

        /// <summary>
        /// Sets custom Yes, No and Cancel labels; OkButtonText stays null.
        /// </summary>
        public MessageBoxViewModel(string title, string message, string yesButtonText, string noButtonText, string cancelButtonText, DorroroMessageButton buttonOption, MessageBoxImage image, MessageBoxResult defaultResult,
            MessageBoxOptions options, bool showAgain, string warningMessage = "")
            : this(title, message, buttonOption, image, defaultResult, options, showAgain, warningMessage)
        {
            this.YesButtonText = yesButtonText;
            this.NoButtonText = noButtonText;
            this.CancelButtonText = cancelButtonText;
        }


        /// <summary>
        /// Sets custom OK and Cancel labels; YesButtonText and NoButtonText stay null.
        /// </summary>
        public MessageBoxViewModel(string title, string message, string okButtonText, string cancelButtonText, DorroroMessageButton buttonOption, MessageBoxImage image, MessageBoxResult defaultResult,
            MessageBoxOptions options, bool showAgain, string warningMessage = "")
            : this(title, message, buttonOption, image, defaultResult, options, showAgain, warningMessage)
        {
            this.OkButtonText = okButtonText;
            this.CancelButtonText = cancelButtonText;
        }

        /// <summary>
        /// Chains through the OK/Cancel constructor with an empty warning, so IsWarningVisible is
        /// false. It always makes the fail-safe block visible. useFailSafe is stored separately
        /// from that visibility.
        /// </summary>
        public MessageBoxViewModel(string title, string message, string okButtonText, string cancelButtonText, DorroroMessageButton buttonOption, MessageBoxImage image, MessageBoxResult defaultResult,
            MessageBoxOptions options, bool showAgain, string failSafeTitle, string failSafeMessage, string failSafeQuestion, bool useFailSafe)
            : this(title, message, okButtonText, cancelButtonText, buttonOption, image, defaultResult, options, showAgain, string.Empty)
        {
            this.FailSafeTitle = failSafeTitle;
            this.FailSafeMessage = failSafeMessage;
            this.FailSafeQuestion = failSafeQuestion;
            this.IsFailSafeVisible = true;
            this.UseFailSafe = useFailSafe;
        }

        /// <summary>
        /// Chains through the email constructor, so EmailInfo is set before OkButtonText.
        /// </summary>
        public MessageBoxViewModel(string title, string message, string okButtonText, DorroroMessageButton buttonOption, MessageBoxImage image, MessageBoxResult defaultResult,
            MessageBoxOptions options, bool showAgain, EmailInfo emailInfo, string warningMessage = "")
            : this(title, message, buttonOption, image, defaultResult, options, showAgain, emailInfo, warningMessage)
        {
            this.OkButtonText = okButtonText;
        }

        #endregion

        #region >> Hide Window Delegate

        /// <summary>
        /// Raised by CloseMessageBox with DialogResult always true, whichever command ran.
        /// </summary>
        public event EventHandler<DialogResultEventArgs> MessageBoxResultEvent;

        #endregion

        #region >> Properties

        public EmailInfo EmailInfo { get; set; }

        public Uri WebsiteUri { get; set; }

        /// <summary>
        /// A plain auto property with no change notification. It stays MessageBoxResult.None until
        /// a command assigns it.
        /// </summary>
        public MessageBoxResult Result { get; set; }

        public MessageBoxImage Image
        {
            get => this.image;
            set
            {
                if (this.image != value)
                {
                    this.image = value;
                    this.OnPropertyChanged("Image");
                }
            }
        }

        public DorroroMessageButton ButtonOption
        {
            get => this.buttonOption;
            set
            {
                if (this.buttonOption != value)
                {
                    this.buttonOption = value;
                    this.OnPropertyChanged("ButtonOption");
                }
            }
        }

        public MessageBoxOptions Options
        {
            get => this.options;
            set
            {
                if (this.options != value)
                {
                    this.options = value;
                    this.OnPropertyChanged("Options");
                }
            }
        }

        public string Title
        {
            get => this.title;
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        public string Message
        {
            get => this.message;
            set
            {
                if (this.message != value)
                {
                    this.message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }

        public string WarningMessage
        {
            get => this.warningMessage;
            set
            {
                if (this.warningMessage != value)
                {
                    this.warningMessage = value;
                    this.OnPropertyChanged("WarningMessage");
                }
            }
        }

        /// <summary>
        /// Set only from the constructor's warning text; assigning WarningMessage later does not
        /// change it.
        /// </summary>
        public bool IsWarningVisible
        {
            get => this.isWarningVisible;
            set
            {
                if (this.isWarningVisible != value)
                {
                    this.isWarningVisible = value;
                    this.OnPropertyChanged("IsWarningVisible");
                }
            }
        }

        public string OkButtonText
        {
            get => this.okButtonText;
            set
            {
                if (this.okButtonText != value)
                {
                    this.okButtonText = value;
                    this.OnPropertyChanged("OkButtonText");
                }
            }
        }

        public string YesButtonText
        {
            get => this.yesButtonText;
            set
            {
                if (this.yesButtonText != value)
                {
                    this.yesButtonText = value;
                    this.OnPropertyChanged("YesButtonText");
                }
            }
        }

        public string NoButtonText
        {
            get => this.noButtonText;
            set
            {
                if (this.noButtonText != value)
                {
                    this.noButtonText = value;
                    this.OnPropertyChanged("NoButtonText");
                }
            }
        }

        public string CancelButtonText
        {
            get => this.cancelButtonText;
            set
            {
                if (this.cancelButtonText != value)
                {
                    this.cancelButtonText = value;
                    this.OnPropertyChanged("CancelButtonText");
                }
            }
        }

        /// <summary>
        /// Has no equality check, so it notifies even when the same bitmap is set again.
        /// </summary>
        public BitmapSource MessageImageSource
        {
            get => this.messageImageSource;
            set
            {
                this.messageImageSource = value;
                this.OnPropertyChanged("MessageImageSource");
            }
        }

        public bool ShowAgain
        {
            get => this.showAgain;
            set
            {
                if (this.showAgain != value)
                {
                    this.showAgain = value;
                    this.OnPropertyChanged("ShowAgain");
                }
            }
        }

        public bool IsShowAgainAvailable
        {
            get => this.isShowAgainAvailable;
            set
            {
                if (this.isShowAgainAvailable != value)
                {
                    this.isShowAgainAvailable = value;
                    this.OnPropertyChanged("IsShowAgainAvailable");
                }
            }
        }

        public bool ShowAgainInFooterArea
        {
            get => this.showAgainInFooterArea;
            set
            {
                if (this.showAgainInFooterArea != value)
                {
                    this.showAgainInFooterArea = value;
                    this.OnPropertyChanged("ShowAgainInFooterArea");
                }
            }
        }

        public bool IsOkDefault
        {
            get => this.isOkDefault;
            set
            {
                if (this.isOkDefault != value)
                {
                    this.isOkDefault = value;
                    this.OnPropertyChanged("IsOkDefault");
                }
            }
        }

        public bool IsYesDefault
        {
            get => this.isYesDefault;
            set
            {
                if (this.isYesDefault != value)
                {
                    this.isYesDefault = value;
                    this.OnPropertyChanged("IsYesDefault");
                }
            }
        }

        public bool IsNoDefault
        {
            get => this.isNoDefault;
            set
            {
                if (this.isNoDefault != value)
                {
                    this.isNoDefault = value;
                    this.OnPropertyChanged("IsNoDefault");
                }
            }
        }

        public bool IsCancelDefault
        {
            get => this.isCancelDefault;
            set
            {
                if (this.isCancelDefault != value)
                {
                    this.isCancelDefault = value;
                    this.OnPropertyChanged("IsCancelDefault");
                }
            }
        }

        /// <summary>
        /// Each command is created on the first get and kept in its field, so every binding gets
        /// the same instance. The command parameter is ignored.
        /// </summary>
        public ICommand YesCommand
        {
            get => this.yesCommand ?? (this.yesCommand = new RelayCommand(p =>
            {
                // Set the result of messagebox to Yes
                this.Result = MessageBoxResult.Yes;

                // Close the message box
                this.CloseMessageBox();
            }));
        }

        /// <summary>
        /// Records None, so closing through this command can be told apart from a button press only
        /// by Result.
        /// </summary>
        public ICommand CloseCommand
        {
            get => this.closeCommand ?? (this.closeCommand = new RelayCommand(p =>
            {
                // Set the result of messagebox to None
                this.Result = MessageBoxResult.None;

                // Close the message box
                this.CloseMessageBox();
            }));
        }

        public ICommand NoCommand
        {
            get => this.noCommand ?? (this.noCommand = new RelayCommand(p =>
            {
                // Set the result of messagebox to No
                this.Result = MessageBoxResult.No;

                // Close the message box
                this.CloseMessageBox();
            }));
        }

        public ICommand CancelCommand
        {
            get => this.cancelCommand ?? (this.cancelCommand = new RelayCommand(p =>
            {
                // Set the result of messagebox to Cancel
                this.Result = MessageBoxResult.Cancel;

                // Close the message box
                this.CloseMessageBox();
            }));
        }

        public ICommand OkCommand
        {
            get => this.okCommand ?? (this.okCommand = new RelayCommand(p =>
            {
                // Set the result of messagebox to OK
                this.Result = MessageBoxResult.OK;

                // Close the message box
                this.CloseMessageBox();
            }));
        }

        #region >> Fail Safe Properties

        public string FailSafeTitle
        {
            get => this.failSafeTitle;
            set
            {
                if (this.failSafeTitle != value)
                {
                    this.failSafeTitle = value;
                    this.OnPropertyChanged("FailSafeTitle");
                }
            }
        }

        public string FailSafeMessage
        {
            get => this.failSafeMessage;
            set
            {
                if (this.failSafeMessage != value)
                {
                    this.failSafeMessage = value;
                    this.OnPropertyChanged("FailSafeMessage");
                }
            }
        }

        public string FailSafeQuestion
        {
            get => this.failSafeQuestion;
            set
            {
                if (this.failSafeQuestion != value)
                {
                    this.failSafeQuestion = value;
                    this.OnPropertyChanged("FailSafeQuestion");
                }
            }
        }

        /// <summary>
        /// Becomes true only in the fail-safe constructor.
        /// </summary>
        public bool IsFailSafeVisible
        {
            get => this.isFailSafeVisible;
            set
            {
                if (this.isFailSafeVisible != value)
                {
                    this.isFailSafeVisible = value;
                    this.OnPropertyChanged("IsFailSafeVisible");
                }
            }
        }

        public bool UseFailSafe
        {
            get => this.useFailSafe;
            set
            {
                if (this.useFailSafe != value)
                {
                    this.useFailSafe = value;
                    this.OnPropertyChanged("UseFailSafe");
                }
            }
        }

        #endregion

        #endregion

        #region >> Method
        /// <summary>
        /// Called once, from the constructor, while all four flags are still false. OK, Yes, No and
        /// Cancel each set their own flag. Any other value, such as None, leaves no button as the
        /// default.
        /// </summary>
        private void SetButtonDefault(MessageBoxResult defaultResult)
        {
            switch (defaultResult)
            {
                case MessageBoxResult.OK:
                    {
                        this.IsOkDefault = true;
                        break;
                    }
                case MessageBoxResult.Yes:
                    {
                        this.IsYesDefault = true;
                        break;
                    }
                case MessageBoxResult.No:
                    {
                        this.IsNoDefault = true;
                        break;
                    }
                case MessageBoxResult.Cancel:
                    {
                        this.IsCancelDefault = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Turns a System.Drawing system icon handle into a WPF BitmapSource; Int32Rect.Empty takes
        /// the whole icon. Error and Stop share Hand's enum value and so get the error icon.
        /// Warning equals Exclamation, and Information equals Asterisk.
        /// </summary>
        private void SetImageSource(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Hand:
                    {
                        this.MessageImageSource = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Error.Handle,
                            System.Windows.Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
                        break;
                    }
                case MessageBoxImage.Exclamation:
                    {
                        this.MessageImageSource = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle,
                            System.Windows.Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());

                        break;
                    }
                case MessageBoxImage.Question:
                    {
                        this.MessageImageSource = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Question.Handle,
                            System.Windows.Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());

                        break;
                    }
                case MessageBoxImage.Asterisk:
                    {
                        this.MessageImageSource = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Information.Handle,
                            System.Windows.Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());
                        break;
                    }
                default:
                    {
                        // None and any value not matched above leave the box without an image.
                        this.MessageImageSource = null;

                        break;
                    }
            }
        }

        /// <summary>
        /// With no subscriber attached, nothing is raised and the window stays open, even though
        /// Result has already been set.
        /// </summary>
        private void CloseMessageBox()
        {
            if (this.MessageBoxResultEvent != null)
            {
                this.MessageBoxResultEvent(this, new DialogResultEventArgs(true));
            }
        }

        #endregion
    }
}
