using System.Windows.Controls;

namespace FileSADAME
{
	/// <summary>
	/// ExtractPage.xaml の相互作用ロジック
	/// </summary>
	public partial class ExtractPage : Page
	{
		public ExtractPage()
		{
			InitializeComponent();
		}
	}
}
