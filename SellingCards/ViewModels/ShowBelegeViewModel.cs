/*
 * Lists the PDF receipts in the SystemCard-Belege documents folder and opens a chosen one with the
 * shell. LoadExecute must run first: it sets folderPath, creates the folder if needed, and turns
 * each file name into an IData item resolved from the container. Each item holds the card number,
 * the full path in Remarks and the timestamp in AccessDate, and the items are published newest
 * first as BelegeList. Selection arrives through SelectedObject, which mirrors into CurrentBeleg,
 * and PrintBelegCommand opens the selected file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Ioc;
using SellingCards.Views;
using SystemCard.Base.Classes;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace SellingCards.ViewModels
{
    public class ShowBelegeViewModel : ViewModelBase
    {
        private readonly IContainerProvider _containerProvider;
        private ICommand _printBelegCommand;
        private ICommand _unloadCommand;
        private IData _currentBeleg;
        private ObservableCollection<IData> _belegeList;
        private ICollectionView _listView;
        private object _selectedObject;
        private string folderPath;
        private ViewModelBase _model;

        /// <summary>
        /// Each command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand UnloadCommand
        {
            get { return _unloadCommand ?? (_unloadCommand = new DelegateCommand(UnloadExecute)); }
        }

        public ICommand PrintBelegCommand
        {
            get { return _printBelegCommand ?? (_printBelegCommand = new DelegateCommand(PrintBelegExecute)); }
        }

        public ShowBelegeViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public ViewModelBase Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value); }
        }

        public ICollectionView ListView
        {
            get { return _listView; }
            set { SetProperty(ref _listView, value); }
        }

        public IData CurrentBeleg
        {
            get { return _currentBeleg; }
            set { SetProperty(ref _currentBeleg, value); }
        }

        public ObservableCollection<IData> BelegeList
        {
            get { return _belegeList; }
            set { SetProperty(ref _belegeList, value); }
        }

        public object SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                SetProperty(ref _selectedObject, value);
                // A null selection leaves CurrentBeleg at its previous value. Any non-null value
                // must implement IData, or the cast throws.
                if (_selectedObject != null) CurrentBeleg = (IData) _selectedObject;
            }
        }

        #region Commands
        

        private ICommand _loadCommand;
        private ICommand _cancelCommand;
        private ICommand _showBelegCommand;
        private ICommand _backCommand;

        public ICommand LoadCommand
        {
            get { return _loadCommand ?? (_loadCommand = new DelegateCommand(LoadExecute)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelExecute)); }
        }

        public ICommand ShowBelegCommand
        {
            get { return _showBelegCommand ?? (_showBelegCommand = new DelegateCommand(BelegExecute)); }
        }

        public ICommand BackCommand
        {
            get { return _backCommand ?? (_backCommand = new DelegateCommand(BackExecute)); }
        }

        #endregion

        public ShowBelegeViewModel()
        {
        }

        private void UnloadExecute()
        {
        }

        private void BackExecute()
        {
            
        }

        private void BelegExecute()
        {
            // Uses folderPath, which only LoadExecute sets.
            if (CurrentBeleg != null)
            {
                var path = new System.Text.StringBuilder();
                path.Append(folderPath + "\\");
                if (!Directory.Exists(folderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Das Verzeichnis " + folderPath +
                                        " zur Speicherung der PDF-Belege lies sich nicht anlegen!");
                    }
                }
            }

        }

        private void LoadExecute()
        {
            // Builds the same folder that ReceiptHelper writes receipts into.
            folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\SystemCard-Belege";

            if (!Directory.Exists(folderPath))
            {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Das Verzeichnis " + folderPath +
                                    " zur Speicherung der PDF-Belege lies sich nicht anlegen!");
                    return;
                }
            }

            string[] filenames = Directory.GetFiles(folderPath, "*.PDF", SearchOption.TopDirectoryOnly);
            var liste = new List<IData>();

            foreach (string filename in filenames)
            {
                // Keeps only the part after the last backslash, for example "00001234-yyyy-MM-dd
                // HH-mm-ss.PDF".
                string file = filename.Substring(filename.LastIndexOf("\\") + 1);
                try
                {
                    var beleg = _containerProvider.Resolve<IData>();
                    // Positions follow ReceiptHelper's name layout. Characters 0–7 are the card
                    // number, 9–21 are "yyyy-MM-dd HH", 23–24 are the minutes and 26–27 the
                    // seconds, rejoined with colons for DateTime.Parse.
                    beleg.CardNumber = int.Parse(file.Substring(0, 8));
                    beleg.Remarks = filename;
                    beleg.AccessDate = DateTime.Parse(file.Substring(9, 13) + ":" + file.Substring(23, 2) + ":" +
                                                      file.Substring(26, 2));
                    liste.Add(beleg);
                }
                catch
                {
                }
            }

            // Newest receipts first, by the timestamp parsed from the name.
            var list = (from dat in liste orderby dat.AccessDate descending select dat).ToList();

            // Replacing the collection raises one change notification through the setter before
            // the items are added.
            BelegeList = new ObservableCollection<IData>();
            foreach (IData dat in list)
            {
                BelegeList.Add(dat);
            }
        }

        private void CancelExecute()
        {
        }

        private void PrintBelegExecute()
        {
            // After the message, execution continues. The cast below then yields null, so no file
            // is opened.
            if (SelectedObject == null)
            {
                MessageBox.Show("Sie haben noch keinen Beleg zum Anzeigen ausgewählt!", "", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }

            var dat = (IData) SelectedObject;
            if (dat != null)
            {
                // Remarks holds the full path, and UseShellExecute opens it with the PDF
                // application Windows has associated with the file type.
                Process.Start(new ProcessStartInfo(dat.Remarks) { UseShellExecute = true });
            }
        }
    }
}
