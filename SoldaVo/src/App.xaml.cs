using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace SoldaVo
{
    public partial class App : Application
    {
        static Database.Database database;

        /// <summary>
        /// The cart's database, opened on first use in the app's data folder.
        /// </summary>
        public static Database.Database Database
        {
            get
            {
                if (database == null)
                {
                    database = new Database.Database(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DocPositions.db3"));
                }
                return database;
            }
        }

        public App()
        {
            InitializeComponent();

            MainPage = new AppShell();
        }
    }
}
