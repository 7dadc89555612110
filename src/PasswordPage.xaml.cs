using System.Windows.Controls;

namespace FileSADAME
{
	/// <summary>
	/// PasswordPage.xaml の相互作用ロジック
	/// </summary>
	public partial class PasswordPage : Page
	{
		public PasswordPage()
		{
			InitializeComponent();
		}
	}
}
