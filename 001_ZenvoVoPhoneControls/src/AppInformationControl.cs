/*
 * Shows application information (version, year, company name, site and email) through a templated
 * control whose values are dependency properties with defaults. After the template is applied, the
 * control finds the two hyperlink parts by name and wires their clicks. The site link opens the
 * phone's web browser at SiteAddress, and the email link opens a compose screen addressed to
 * EmailAddress. Either click does nothing while its address is null or empty. A template that
 * lacks a part, or supplies it as another type, simply gets no handler for it.
 */
#region Using Directives

using System;
using Microsoft.Phone.Tasks;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace ZenvoVo.Phone.Controls
{
  /// <summary>
  /// Declares the two named parts the template is expected to supply; OnApplyTemplate looks them up
  /// by these same names.
  /// </summary>
  [TemplatePart(Name = SiteLinkButtonName, Type = typeof(HyperlinkButton))]
  [TemplatePart(Name = EmailLinkButtonName, Type = typeof(HyperlinkButton))]
  public class AppInformationControl : Control
  {
    #region Public Properties

    /// <summary>
    /// Each public property is a thin wrapper over the dependency property registered below, so
    /// styles, bindings and the template all read and write the same stored value.
    /// </summary>
    public string Version
    {
      get { return (string)GetValue(VersionProperty); }
      set { SetValue(VersionProperty, value); }
    }

    public string Year
    {
      get { return (string)GetValue(YearProperty); }
      set { SetValue(YearProperty, value); }
    }

    public string CompanyName
    {
      get { return (string)GetValue(CompanyNameProperty); }
      set { SetValue(CompanyNameProperty, value); }
    }

    public string SiteAddress
    {
      get { return (string)GetValue(SiteAddressProperty); }
      set { SetValue(SiteAddressProperty, value); }
    }

    public string EmailAddress
    {
      get { return (string)GetValue(EmailAddressProperty); }
      set { SetValue(EmailAddressProperty, value); }
    }

    public Visibility EmailAddressVisibility
    {
      get { return (Visibility)GetValue(EmailAddressVisibilityProperty); }
      set { SetValue(EmailAddressVisibilityProperty, value); }
    }

    public Visibility SiteAddressVisibility
    {
      get { return (Visibility)GetValue(SiteAddressVisibilityProperty); }
      set { SetValue(SiteAddressVisibilityProperty, value); }
    }


    #endregion

    #region Constructors

    public AppInformationControl()
    {
      // Makes the framework look up the default style keyed by this type, which supplies the
      // template holding the named parts.
      DefaultStyleKey = typeof(AppInformationControl);
    }

    #endregion

    #region Dependency Properties

    public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(AppInformationControl), new PropertyMetadata("1.0.0"));
    /// <summary>
    /// The default year is computed once, when the static fields are initialised, and is not
    /// refreshed later while the app runs.
    /// </summary>
    public static readonly DependencyProperty YearProperty = DependencyProperty.Register("Year", typeof(string), typeof(AppInformationControl), new PropertyMetadata(DateTime.Now.Year.ToString()));
    public static readonly DependencyProperty CompanyNameProperty = DependencyProperty.Register("CompanyName", typeof(string), typeof(AppInformationControl), new PropertyMetadata("ZENVOVO"));
    public static readonly DependencyProperty SiteAddressProperty = DependencyProperty.Register("SiteAddress", typeof(string), typeof(AppInformationControl), new PropertyMetadata("http://zenvovo.com"));
    /// <summary>
    /// With this empty default the email link does nothing until EmailAddress is set.
    /// </summary>
    public static readonly DependencyProperty EmailAddressProperty = DependencyProperty.Register("EmailAddress", typeof(string), typeof(AppInformationControl), new PropertyMetadata(string.Empty));
    public static readonly DependencyProperty EmailAddressVisibilityProperty = DependencyProperty.Register("EmailAddressVisibility", typeof(Visibility), typeof(AppInformationControl), new PropertyMetadata(Visibility.Visible));
    public static readonly DependencyProperty SiteAddressVisibilityProperty = DependencyProperty.Register("SiteAddressVisibility", typeof(Visibility), typeof(AppInformationControl), new PropertyMetadata(Visibility.Visible)); 
    

    #endregion

    #region Constants

    private const string SiteLinkButtonName = "SiteLink";
    private const string EmailLinkButtonName = "EmailLink";

    #endregion

    #region Private Fields

    private HyperlinkButton EmailLinkButton;
    private HyperlinkButton SiteLinkButton;

    #endregion

    #region Overrides

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The "as" casts yield null when a part is missing or is not a HyperlinkButton, and the
      // checks below then skip wiring it.
      EmailLinkButton = GetTemplateChild(EmailLinkButtonName) as HyperlinkButton;
      SiteLinkButton = GetTemplateChild(SiteLinkButtonName) as HyperlinkButton;

      if (EmailLinkButton != null)
      {
        EmailLinkButton.Click += EmailLinkButton_Click;
      }

      if (SiteLinkButton != null)
      {
        SiteLinkButton.Click += SiteLinkButton_Click;
      }
    }

    #endregion

    #region Event Handlers

    private void SiteLinkButton_Click(object sender, RoutedEventArgs e)
    {
      // Skips launching when no address is set, so an unset or cleared SiteAddress leaves the link
      // inert.
      if (string.IsNullOrEmpty(SiteAddress))
      {
        return;
      }

      // Hands the current SiteAddress to the phone's browser launcher; the value is read at click
      // time, so later changes to the property take effect.
      var task = new WebBrowserTask();
      task.URL = SiteAddress;
      task.Show();
    }

    private void EmailLinkButton_Click(object sender, RoutedEventArgs e)
    {
      if (string.IsNullOrEmpty(EmailAddress))
      {
        return;
      }

      // Opens the system mail composer with only the recipient filled in.
      var emailTask = new EmailComposeTask();
      emailTask.To = EmailAddress;
      emailTask.Show();
    } 

    #endregion
  }
}
