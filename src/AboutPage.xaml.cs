using System.Windows.Controls;

namespace FileSADAME
{
	/// <summary>
	/// AboutPage.xaml の相互作用ロジック
	/// </summary>
	public partial class AboutPage : Page
	{
		public AboutPage()
		{
			InitializeComponent();
		}
	}
}
