/*
 * Describes one entry in the action list: its ActionType picks the icon that GetIcon returns, and
 * its Name is shown through the one-way binding that GetCommandBinding builds, so a later change
 * to Name updates the visible text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;

namespace FileSADAME
{
    public class CommandInfo : INotifyPropertyChanged
    {
        /** アクションのタイプ */
        public ActionType Type { get; set; }
        /** アクションのタイプ */
        public enum ActionType
        {
            Home,
            Extract,
            Compress,
        }

        /** 名称 */
        private String name;

        /** コンストラクタ */
        public CommandInfo()
        {
            // Starts as an empty string rather than null, so the bound text and the comparison in
            // the Name setter begin from a real string.
            this.name = "";
        }


        /** プロパティをセットした時の挙動 */
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /** バインディングの取得 */
        public Binding GetCommandBinding()
        {
            // The path "Name" is resolved against whatever DataContext the consumer sets, not
            // against this instance directly; OneWay means edits in the UI never write back.
            return new Binding("Name") { Mode = BindingMode.OneWay };
        }

        /** アイコンを取得 
        @param w 幅
        @param h 高さ
        */
        public Image GetIcon(int w, int h)
        {
            string imgName;

            switch (Type)
            {
                case ActionType.Home:
                    imgName = "home";
                    break;
                case ActionType.Extract:
                    imgName = "extract";
                    break;
                case ActionType.Compress:
                    imgName = "box";
                    break;
                default:
                    imgName = "";
                    break;
            }

            return App.GetImageResource(imgName, w, h);
        }

        /** 名称を取得 */
        public string Name
        {
            get { return this.name; }
            set
            {
                // Raising the event only on an actual change avoids redundant refreshes; assigning
                // the same string again fires nothing.
                if (value != name)
                {
                    name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
    }

}
