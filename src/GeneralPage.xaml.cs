using System.Windows.Controls;

namespace FileSADAME
{
	/// <summary>
	/// GeneralPage.xaml の相互作用ロジック
	/// </summary>
	public partial class GeneralPage : Page
	{
		public GeneralPage()
		{
			InitializeComponent();
		}
	}
}
