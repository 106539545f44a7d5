/*
 * A report settings window that shows scenarios and fire-door composite variants as a checked tree
 * and writes the choices back to their IsAddToReport flags. addScenarios builds the tree: one node
 * per scenario with its floors beneath, preceded by a master node when there are two or more
 * floors, plus one childless node per variant. OnCheckBoxClick keeps each master node and its
 * floors in step. The confirm button copies every check state back to the linked objects before
 * closing. A template combo box can be preset with SelectTemplate and read with GetTemplateName,
 * once the caller has assigned Templates.
 */
using telrara.Info;
using telrara.Buses;
using rsk.Objects;
using rsk.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;



namespace rsk.Controls
{
    /// <summary>
    /// Interaction logic for RskReportSettingsDialog.xaml
    /// </summary>
    public partial class RskReportSettingsDialog : Window
    {
        public RskReportSettingsDialog()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            this.DataContext = this;
            // Items is created once here, and each addScenarios call appends to it.
            Items = new ObservableCollection<CheckedListItem<CheckedListItemObject>>();
        }

        public void addScenarios(List<IScenario> scenarios, List<IFireDoorsCompositeScenario> variants)
        {
            for (int i = 0; i < scenarios.Count; i++)
            {
                IScenario scenario = scenarios[i];

                // Null scenarios are skipped and get no node.
                if (scenario==null)
                    continue;
                
                ObservableCollection<CheckedListItem<CheckedListItemObject>> floorItems = new ObservableCollection<CheckedListItem<CheckedListItemObject>>();
                // The scenario node owns floorItems, so the floor nodes added below appear as its
                // children.
                CheckedListItem<CheckedListItemObject> scenarioItem = new CheckedListItem<CheckedListItemObject>(new CheckedListItemObject() { Name = scenario.getName(), LinkedObject = scenario, Items =  floorItems},false);

                scenarioItem.IsChecked = scenario.IsAddToReport;

                Items.Add(scenarioItem);

                List<IPFFloor> floors = new List<IPFFloor>();
                // Collects every IPFFloor descendant of the scenario into floors.
                scenario.getAllChildsCast<IPFFloor>(floors);

                CheckedListItem<CheckedListItemObject> allFloorItem = null;

                // A master node exists only for two or more floors and always sits at index 0,
                // which OnCheckBoxClick relies on. It has no LinkedObject.
                if (floors.Count > 1)
                {
                    allFloorItem = new CheckedListItem<CheckedListItemObject>(new CheckedListItemObject() { Name = "Все", Parent = scenarioItem.Item }, false);
                    allFloorItem.IsChecked = true;
                    floorItems.Add(allFloorItem);
                }

                foreach (IPFFloor floor in floors)
                {
                    CheckedListItem<CheckedListItemObject> floorItem = new CheckedListItem<CheckedListItemObject>(new CheckedListItemObject() { Name = floor.getName(), LinkedObject = floor, Parent = scenarioItem.Item }, false);
                    floorItem.IsChecked = floor.IsAddToReport;
                    // The master starts checked and is cleared as soon as any floor is excluded,
                    // so it begins checked only when every floor is in the report.
                    if (!floor.IsAddToReport && allFloorItem !=null)
                        if(allFloorItem.IsChecked)
                            allFloorItem.IsChecked = false;

                    floorItems.Add(floorItem);
                }
            }

            foreach(IFireDoorsCompositeScenario variant in variants)
            {
                ObservableCollection<CheckedListItem<CheckedListItemObject>> floorItems = new ObservableCollection<CheckedListItem<CheckedListItemObject>>();
                // Variant nodes get an empty child collection and no floors.
                CheckedListItem<CheckedListItemObject> scenarioItem = new CheckedListItem<CheckedListItemObject>(new CheckedListItemObject() { Name = variant.getName(), LinkedObject = variant, Items = floorItems }, false);

                scenarioItem.IsChecked = variant.IsAddToReport;

                Items.Add(scenarioItem);

            }

            // Reassigning the source and refreshing makes the tree show the nodes added by this
            // call.
            trvObjects.ItemsSource = Items;
            trvObjects.Items.Refresh();

        }

        private ObservableCollection<CheckedListItem<CheckedListItemObject>> Items { get; set; }
        public List<string> Templates { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery( (int)QueryCode.LOCALIZE_WINDOW, "Window", this  );
        }

        public void clear()
        {

        }

        private void OnCheckBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            CheckedListItem<CheckedListItemObject> child = checkBox.DataContext as CheckedListItem<CheckedListItemObject>;
            // Only floor and master nodes have a Parent, so a click on a scenario or variant node
            // changes nothing here.
            if (child == null || child.Item == null || child.Item.Parent == null)
                return;

            CheckedListItemObject parent = child.Item.Parent;
            // A scenario with a single floor has no master node, so there is nothing to keep in
            // step.
            if (parent.Items.Count < 2)
                return;

            // Clicking the master copies its new state to every floor.
            if (child == parent.Items[0])
            {
                for (int i = 1; i < parent.Items.Count; i++)
                    parent.Items[i].IsChecked = (bool)checkBox.IsChecked;

                return;
            }

            // Clicking a floor recomputes the master, which is checked only if every floor is
            // checked. For example, with three floors, unchecking the second clears the master,
            // and checking it again restores the master.
            bool checked_ = true;
            for (int i = 1; i < parent.Items.Count; i++)
                if (!parent.Items[i].IsChecked)
                {
                    checked_ = false;
                    break;
                }
            parent.Items[0].IsChecked = checked_;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                CheckedListItem<CheckedListItemObject> listItem = this.Items[i];

                //сценарий
                IScenario scenario = listItem.Item.LinkedObject as IScenario; 
                // A scenario's checkbox is copied to the scenario regardless of its floors'
                // states.
                if (scenario != null)
                    scenario.IsAddToReport = listItem.IsChecked;


                //этажи
                foreach (CheckedListItem<CheckedListItemObject> child in listItem.Item.Items)
                    if (child.Item.LinkedObject != null)
                    {
                        // Master nodes have no LinkedObject and are skipped, so only floor nodes
                        // write back.
                        IPFFloor floor = child.Item.LinkedObject as IPFFloor;
                        if (floor != null)
                            floor.IsAddToReport = child.IsChecked;
                    }

                IFireDoorsCompositeScenario fdsVariant = listItem.Item.LinkedObject as IFireDoorsCompositeScenario;
                if (fdsVariant != null)
                    fdsVariant.IsAddToReport = listItem.IsChecked;
            }

            // Flags are written only on this path, so closing through cancel leaves every
            // IsAddToReport unchanged.
            DialogResult = true;
            this.Close();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Runs the report settings instrument by name through the message bus, while this
            // window stays open.
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskShowReportSettingsInstrument");
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
        public void SelectTemplate(string template_name)
        {
            // An unknown name falls back to index 0, and the index is applied only if the combo
            // box has that many items. Templates must not be null here.
            int index = 0;
            for (int i = 0; i < this.Templates.Count; i++)
                if (this.Templates[i] == template_name)
                {
                    index = i;
                    break;
                }

            if (this.cbTemplates.Items.Count > index)
                this.cbTemplates.SelectedIndex = index;
        }

        public string GetTemplateName()
        {
            string template_name = "";
            // Returns an empty string when nothing is selected, and otherwise the selected item's
            // ToString.
            if (this.cbTemplates.SelectedItem != null)
                template_name = this.cbTemplates.SelectedItem.ToString();

            return template_name;
        }
    }
}
