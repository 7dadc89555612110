using System.Windows.Controls;

namespace FileSADAME
{
	/// <summary>
	/// ThisTimePage.xaml の相互作用ロジック
	/// </summary>
	public partial class ThisTimePage : Page
	{
		public ThisTimePage()
		{
			InitializeComponent();
		}
	}
}
