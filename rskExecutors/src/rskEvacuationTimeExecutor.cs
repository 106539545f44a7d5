/*
 * Computes and clears evacuation timing values on scenarios and on their doors, exits, regions,
 * people and calculation points, using NaN to mean "no value". The executor handles two operation
 * codes through execute and also recomputes every scenario when the project-open-finished message
 * arrives. An update takes one scenario from the query, or every scenario in _model, and works on
 * each one inside a change-notification lock. Doors take their last people time, regions take the
 * latest time found in people travel data, and exits take the largest jam time of the people who
 * use them. The scenario's waiting time is derived next, and calculation points come last because
 * they read the door and region values written before them. Clearing resets the same values, plus
 * the calculation's Q, to NaN.
 */
using telrara.Info;
using telrara.Executors;
using telrara.Objects;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Buses;

namespace rsk.Executors
{
    public class rskEvacuationTimeExecutor : CExecutor
    {
        /// <summary>
        /// initialize für executor
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            // Only these two codes are routed to this executor; execute switches on exactly these
            // values.
            addOperationCode(OperationCode.rskEvacuationTimeExecutor.Updateevacuationtimevalues);
            addOperationCode(OperationCode.rskEvacuationTimeExecutor.Clearevacuationtimevalues);
            // The new CQuery carries no Scenario parameter, so the update falls back to every
            // scenario in the model once a project has finished opening.
            MessageBus.subscribeToMessage((int)MessageCode.PROJECT_OPEN_FINISHED, o =>
            {
                updateEvacuationTimeValues(new CQuery());
            });
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// A null query, or an operation code other than the two registered ones, returns without
        /// changing anything.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
            {
                return;
            }
            switch (query.OperationCode)
            {
                case (int)OperationCode.rskEvacuationTimeExecutor.Updateevacuationtimevalues:
                    {
                        updateEvacuationTimeValues(query);
                        break;
                    }
                case (int)OperationCode.rskEvacuationTimeExecutor.Clearevacuationtimevalues:
                    {
                        clearEvacuationTimeValues(query);
                        break;
                    }
            }
        }

        /// <summary>
        /// Löscht die Evakuierungszeiten für das übergebene Szenario
        /// </summary>
        /// <param name="query">Query</param>
        private void clearEvacuationTimeValues(IQuery query)
        {
            // A Scenario parameter limits clearing to that scenario; without one, every IScenario
            // in _model is cleared.
            IScenario scenario = query.getParameter<IScenario>(Parameter.rskEvacuationTimeExecutor.Scenario, null);
            if (scenario != null)
            {
                clearEvacuationTimeValues(scenario);
                return;
            }
            List<IScenario> scenarios = _model.getObjectsCast<IScenario>();
            foreach (IScenario scenarioTmp in scenarios)
            {
                clearEvacuationTimeValues(scenarioTmp);
            }
        }

        /// <summary>
        /// Löscht die Evakuierungszeiten für das übergebene Szenario
        /// </summary>
        /// <param name="scenario">Scenario</param>
        private void clearEvacuationTimeValues(IScenario scenario)
        {
            if (scenario == null)
            {
                return;
            }
            // Notification is off only while the NaN values are written and is switched back on
            // afterwards; the same off/on pair wraps each element below.
            scenario.IsChangeNotificationEnabled = false;
            scenario.WaitingTime = double.NaN;
            scenario.IndividualRisk = double.NaN;
            scenario.IsChangeNotificationEnabled = true;
            //Exits am Szenario
            List<IPFDoor> exits = new List<IPFDoor>();
            // Only doors with IsExit set are collected, so only exits have JamTimeExit reset;
            // other doors keep their values.
            scenario.getAllChildsCast<IPFDoor>(exits, exit => exit.IsExit);
            exits.ForEach(x =>
                {
                    x.IsChangeNotificationEnabled = false;
                    x.JamTimeExit = double.NaN;
                    x.IsChangeNotificationEnabled = true;
                });
            //Messpunkten
            List<ICalculationPoint> calculationPoints = new List<ICalculationPoint>();
            scenario.getAllChildsCast<ICalculationPoint>(calculationPoints);
            calculationPoints.ForEach(x =>                
                {
                    // Only points with IsGetValuesMethodCalc are reset, which are the same points
                    // the update path writes.
                    if (x.IsGetValuesMethodCalc)
                    {
                        x.IsChangeNotificationEnabled = false;
                        x.EvacuationTime = double.NaN;
                        x.StartEvacuationTime = double.NaN;
                        x.WaitingTime = double.NaN;
                        x.IsChangeNotificationEnabled = true;
                    }
                });
            //Räume
            List<IPFRegion> regions = new List<IPFRegion>();
            scenario.getAllChildsCast<IPFRegion>(regions);
            regions.ForEach(x =>                
                {
                    x.IsChangeNotificationEnabled = false;
                    x.EvacuationTime = double.NaN;
                    x.IsChangeNotificationEnabled = true;
                });
            //Q am Szenario
            ICalculation calculation = scenario.getObject<ICalculation>() as ICalculation;
            if (calculation != null)
            {
                calculation.Q = double.NaN;
            }
        }

        /// <summary>
        /// Aktualisiert die Evakuierungszeiten für das übergebene Szenario
        /// </summary>
        /// <param name="query">Query mit optionaler Scenario</param>
        private void updateEvacuationTimeValues(IQuery query)
        {
            IScenario scenario = query.getParameter<IScenario>(Parameter.rskEvacuationTimeExecutor.Scenario, null);
            List<IScenario> scenarios = new List<IScenario>();
            if (scenario != null)
            {
                scenarios.Add(scenario);
            }
            // The list holds an entry only if the parameter was non-null, so an empty list means
            // all model scenarios are processed.
            if (scenarios.Count == 0)
            {
                scenarios = _model.getObjectsCast<IScenario>();
            }
            for (int i = 0; i < scenarios.Count; i++)
            {
                IScenario scenarioTmp = scenarios[i];
                // The object returned by the lock is disposed at the end of each scenario, even
                // when the update throws.
                using (scenarioTmp.LockObject_IsChangeNotificationEnabled())
                {
                    updateEvacuationTimeValues(scenarioTmp);
                }
            }
        }

        /// <summary>
        /// Aktualisiert die Evakuierungszeiten für das übergebene Szenario
        /// </summary>
        /// <param name="scenario">Scenario</param>
        private void updateEvacuationTimeValues(IScenario scenario)
        {
            if (scenario == null)
            {
                return;
            }
            //Exits
            List<IPFDoor> doors = new List<IPFDoor>();
            // The element type is inferred from the list, so this collects every door below the
            // scenario, exits included.
            scenario.getAllChildsCast(doors);
            //Räume
            List<IPFRegion> regions = new List<IPFRegion>();
            scenario.getAllChildsCast(regions);
            //Personen
            List<IPFPeople> peoples = new List<IPFPeople>();
            scenario.getAllChildsCast(peoples);
            //Evakuierungszeiten
            updateEvacuationTimeValuesDoors(doors);
            updateEvacuationTimeValuesRegions(regions, peoples);
            UpdateJamTimeExit(scenario);
            //Max Zeit von den angezeigten Personen
            double waitingTime = double.NaN;
            bool useMobilityGroup = true;
            for (int p = 0; p < peoples.Count; p++)
            {
                IPFPeople people = peoples[p];
                // Because useMobilityGroup is set to true, JamTimeMobilityGroup is the value
                // compared.
                double jamTime = useMobilityGroup ? people.JamTimeMobilityGroup : people.JamTime;
                if (double.IsNaN(waitingTime) || waitingTime < jamTime)
                {
                    waitingTime = jamTime;
                }
            }
            scenario.WaitingTime = waitingTime;
            //Personen an Messpunkten
            List<ICalculationPoint> calculationPoints = new List<ICalculationPoint>();
            scenario.getAllChildsCast(calculationPoints);
            for (int i = 0; i < calculationPoints.Count; i++)
            {
                ICalculationPoint calculationPoint = calculationPoints[i];
                if (calculationPoint.IsGetValuesMethodCalc)
                {
                    string name = calculationPoint.LinkedDoorName;
                    // Points without a linked name are skipped before notification is turned off,
                    // so they keep their old values and their notification state.
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    // When IsDoorLinked is false, the linked name refers to a region and is
                    // matched against region names.
                    bool linkedRegion = !calculationPoint.IsDoorLinked;
                    calculationPoint.IsChangeNotificationEnabled = false;

                    double evacuationTime = double.NaN;
                    double startEvacuationTime = double.NaN;

                    //EvacuationTime
                    foreach (IPFPeople people in peoples)
                    {
                        foreach (CPeopleTravelData dta in people.PeopleTravel.PeopleTravelDatas)
                        {
                            if (calculationPoint.LinkedDoor == dta.Object)
                            {
                                if ((double.IsNaN(evacuationTime) || evacuationTime < dta.Time))
                                {
                                    evacuationTime = dta.Time;
                                }
                            }
                        }
                    }
                    // For region-linked points, when no travel data matched, the first region
                    // whose PFName equals the name supplies its just-computed EvacuationTime.
                    // StartEvacuationTime stays NaN for these points.
                    if (linkedRegion)
                    {
                        if (double.IsNaN(evacuationTime))
                        {
                            for (int r = 0; r < regions.Count; r++)
                            {
                                IPFRegion region = regions[r];
                                if (region.PFName == name)
                                {
                                    evacuationTime = region.EvacuationTime;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        //EvacuationTime.
                        if (double.IsNaN(evacuationTime))
                        {
                            //Letzte Tür in Baum suchen.
                            IPFDoor door = calculationPoint.LinkedDoor as IPFDoor;
                            if (door != null)
                            {
                                while (door.getParent() is IPFDoor)
                                {
                                    door = door.getParent() as IPFDoor;
                                }
                                evacuationTime = door.EvacuationTime;
                            }
                        }
                        //StartEvacuationTime.
                        if (double.IsNaN(startEvacuationTime))
                        {
                            //Letzte Tür in Baum suchen.
                            IPFDoor door = calculationPoint.LinkedDoor as IPFDoor;
                            if (door != null)
                            {
                                while (door.getParent() is IPFDoor)
                                {
                                    door = door.getParent() as IPFDoor;
                                }
                                startEvacuationTime = door.StartEvacuationTime;
                            }
                        }
                    }
                    calculationPoint.EvacuationTime = evacuationTime;
                    calculationPoint.StartEvacuationTime = startEvacuationTime;
                    // Every processed point receives the same scenario-wide waiting time computed
                    // above.
                    calculationPoint.WaitingTime = waitingTime;
                    calculationPoint.IsChangeNotificationEnabled = true;
                }
            }
        }

        /// <summary>
        /// Aktualisiert die Evakuierungszeiten für die Bauelemente
        /// </summary>
        /// <param name="doors">Bauelemente</param>
        private void updateEvacuationTimeValuesDoors(List<IPFDoor> doors)
        {
            for (int d = 0; d < doors.Count; d++)
            {
                IPFDoor door = doors[d];
                if (door == null)
                {
                    continue;
                }
                // Doors for which getObjectCast<IScenario>() returns null are skipped and keep
                // their previous EvacuationTime.
                if (door.getObjectCast<IScenario>() == null)
                {
                    continue;
                }
                door.IsChangeNotificationEnabled = false;
                //Exit Elements.
                //Previous Elements taken in account
                door.EvacuationTime = door.LastPeopleTime;
                door.IsChangeNotificationEnabled = true;
            }
        }
        /// <summary>
        /// Aktualisiert die Evakuierungszeiten für Räume
        /// </summary>
        /// <param name="regions">Räume</param>
        /// <param name="peoples">Personen</param>
        private void updateEvacuationTimeValuesRegions(List<IPFRegion> regions, List<IPFPeople> peoples)
        {
            //HashTable mit der letzten Zeit pro PF Raum
            Dictionary<string, double> regionDictionary = new Dictionary<string, double>();
            foreach (IPFPeople people in peoples)
            {
                foreach (CPeopleTravelData dta in people.PeopleTravel.PeopleTravelDatas)
                {
                    if (dta.Object is IPFRegion)
                    {
                        string name = dta.Name;
                        if (!regionDictionary.ContainsKey(name))
                        {
                            regionDictionary.Add(name, dta.Time);
                        }
                        else if (regionDictionary[name] < dta.Time)
                        {
                            regionDictionary[name] = dta.Time;
                        }
                    }
                }
            }
            //Durchlauf durch alle Räume
            for (int r = 0; r < regions.Count; r++)
            {
                IPFRegion region = regions[r];
                if (region == null)
                {
                    continue;
                }
                //Zeit prüfen falls vorhanden
                if (region.getObjectCast<IScenario>() == null)
                {
                    // Regions for which getObjectCast<IScenario>() returns null keep their
                    // previous EvacuationTime.
                    continue;
                }
                region.IsChangeNotificationEnabled = false;
                string regionName = region.getName();
                // The lookup uses getName() against the travel-data names; a region with no
                // matching entry is set to NaN, so an old value does not survive.
                if (regionDictionary.ContainsKey(regionName))
                {
                    region.EvacuationTime = regionDictionary[regionName];
                }
                else
                {
                    region.EvacuationTime = double.NaN;
                }
                region.IsChangeNotificationEnabled = true;
            }
        }

        /// <summary>
        /// Aktualisiert die Jam Time Exit
        /// </summary>
        /// <param name="scenario"></param>
        private void UpdateJamTimeExit(IScenario scenario)
        {
            List<IPFDoor> exits = new List<IPFDoor>();
            List<IPFPeople> peoples = new List<IPFPeople>();
            // Only doors flagged IsExit get a JamTimeExit; non-exit doors are left alone.
            scenario.getAllChildsCast<IPFDoor>(exits, exit => exit.IsExit);
            scenario.getAllChildsCast(peoples);
            foreach (IPFDoor exit in exits)
            {
                // Each exit is locked separately, and the lock is released when the using block
                // ends.
                using (exit.LockObject_IsChangeNotificationEnabled())
                {
                    double jamTimeExit = double.NaN;
                    // People are assigned to an exit when their ExitName equals the exit's
                    // getName(). Example: two matching people with mobility-group jam times 18 and
                    // 42 give 42.
                    IEnumerable<IPFPeople> pls = peoples.Where(x => x.ExitName == exit.getName());
                    // Max throws on an empty sequence, so this count check leaves JamTimeExit as
                    // NaN when no person uses the exit.
                    if (pls.Count() > 0)
                        jamTimeExit = pls.Max(x => x.JamTimeMobilityGroup);

                    exit.JamTimeExit = jamTimeExit;
                }
            }
        }
    }
}
