using System.Windows.Controls;

namespace FileSADAME
{
	/// <summary>
	/// CompressPage.xaml の相互作用ロジック
	/// </summary>
	public partial class CompressPage : Page
	{
		public CompressPage()
		{
			InitializeComponent();
		}
	}
}
