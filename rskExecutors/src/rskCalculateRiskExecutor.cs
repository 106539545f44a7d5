/*
 * Runs a building fire-risk calculation when operation 4118 arrives on the message bus. execute
 * sends query 4117 and validates every scenario. calculateRisk then sends query 4120 for scenario
 * data and dispatches on the project's calculation methodic to the common-building, industrial or
 * F11 path. Each path sends 4112 and 4116 first, recomputes per-scenario values and writes the
 * building-wide maximum into the model's first ICalculation. Per-scenario non-evacuated counts
 * come from updateEvacuatedPeopleCount, which checks each agent's door crossings from
 * getPeopleDoorTable against the block time of the calculation points linked to those doors.
 */
using System;
using System.Collections.Generic;
using telrara.Controls;
using telrara.Executors;
using telrara.Objects;
using rsk.Controls;
using rsk.Exceptions;
using rsk.Info;
using rsk.Objects;
using System.Linq;
using telrara.Buses;
using Parser.PF.Objects;
using rsk.Data;
using System.IO;
using rsk.Helpers;
using System.Windows;
using System.Text;
using telrara.Info;

namespace rsk.Executors
{
    /// <summary>
    /// Executor bound to operation 4118. It reads and writes objects of the inherited _model and
    /// reaches other executors only through MessageBus queries and messages.
    /// </summary>
    public class rskCalculateRiskExecutor : CExecutor
    {
        /// <summary>
        /// Registering 4118 makes the bus route that operation code to this executor;
        /// base.initialize runs first.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(4118);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// If the CalcHelperDLL check returns true or throws, a message box is shown and nothing
        /// else runs. Validation failures leave this method as rskModelValidationException to the
        /// caller, after 4117 has been sent and before any risk value is touched.
        /// </summary>
        public override void execute(IQuery query)
        {
            try
            {
                if (CalcHelperDLL.ConditionEvacuationPossibility0(0, 0))
                {
                    MessageBox.Show("Protect error!");
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            // A null query and any code other than 4118 are ignored without a message.
            if (query == null) return;

            if (query.OperationCode == 4118)
            {
                // 4117 is sent before validation, so its handler runs even when Validate then
                // throws.
                MessageBus.sendQuery(new CQuery(4117));
                Validate(query);
                calculateRisk(query);
            }
        }

        /// <summary>
        /// Gathers the problems of all scenarios into one text and throws once at the end, instead
        /// of stopping at the first one. A model without any ICalculation fails at once with a
        /// separate message. Nothing is thrown when every check passes.
        /// </summary>
        private void Validate(IQuery query)
        {
            if (!(_model.getFirstObject<ICalculation>() is ICalculation calculation))
                throw new rskModelValidationException("Ошибка проекта");

            StringBuilder sb = new StringBuilder();

            List<IScenario> dimmy = _model.getObjectsCast<IScenario>();

            for (int i = 0; i < dimmy.Count; i++)
            {
                IScenario scenario = dimmy[i];

                // Door names are compared within one scenario; the same door name in two different
                // scenarios is not reported.
                List<IPFDoor> doors = new List<IPFDoor>();
                scenario.getAllChildsCast(doors);
                if (!CheckUniqNames(doors.ConvertAll(
                    x =>
                    {
                        IObject v = x;
                        return v;
                    }
                    ), out string descr))
                {
                    sb.AppendLine("В " + scenario.getName() + " обнаружены повторяющиеся имена");
                    sb.AppendLine(descr);
                }

                // Only the object under the model cursor is checked, and only against the scenario
                // it belongs to; other IEvacuationStartTimeDetect objects are not inspected here.
                var element = _model.Cursor.Object as IEvacuationStartTimeDetect;
                if (element is IEvacuationStartTimeDetect &&
                    element.getObject<IScenario>() == scenario &&
                    !element.CheckClassFPO())
                {
                    sb.AppendLine(string.Format("Установите свойство {0}.{1}", scenario.getName(), LocalizerBus.getL("ClassFPO")));
                }

            }

            // Any appended line, duplicate names or a missing ClassFPO, makes the whole validation
            // fail.
            if(sb.Length > 0)
            {
                throw new rskModelValidationException(sb.ToString());
            }
        }
        /// <summary>
        /// Counts names in a dictionary and lists each name seen more than once as "name (count)",
        /// one per line. Doors are keyed as FloorName-&gt;name, so equal door names on different
        /// floors are allowed. Example: F1-&gt;D1, F1-&gt;D1, F2-&gt;D1 gives the line F1-&gt;D1
        /// (2) and returns false. An empty list yields an empty description and true.
        /// </summary>
        private bool CheckUniqNames(List<IObject> objects, out string description)
        {
            StringBuilder sb = new StringBuilder();
            description = string.Empty;

            Dictionary<string, int> uniqNames = new Dictionary<string, int>();
            foreach (var obj in objects)
            {
                string nm;
                if (obj is IPFDoor door)
                {
                    nm = door.FloorName + "->" + obj.getName();
                }
                else
                {
                    nm = obj.getName();
                }
                if (!uniqNames.ContainsKey(nm))
                {
                    uniqNames.Add(nm, 0);
                }
                // The first occurrence adds 0 and is then incremented, so each key holds its exact
                // occurrence count.
                uniqNames[nm]++;
            }
            foreach (var kvp in uniqNames)
            {
                if (kvp.Value > 1)
                {
                    sb.AppendLine(string.Format("{0} ({1})", kvp.Key, kvp.Value));
                }
            }
            description = sb.ToString();
            // True only when no duplicate line was written.
            return string.IsNullOrEmpty(description);
        }

        /// <summary>
        /// Works in three stages: per-scenario preparation through 4120 on the first sub-bar, the
        /// methodic-specific risk on the second, then, unless the query names imported data, a
        /// refresh of the selected detector element. Returns without work when the model has no
        /// ICalculation.
        /// </summary>
        private void calculateRisk(IQuery query)
        {
            

            ICalculation _calculation = _model.getFirstObject<ICalculation>() as ICalculation;
            if (_calculation == null) return;

            // The query must carry a ProgressBarHelper; with none, the call below dereferences
            // null.
            ProgressBarHelper progressBarHelper = query.getParameter<ProgressBarHelper>("ProgressBarHelper", null);
            
            // The sub-bar's second argument is 90, or the bar's maximum once the current value has
            // already reached 90, so this stage never targets a value below the current position.
            using (ProgressBarHelper helperForCalculationVelbeLiaList = progressBarHelper.CreateSubProgressBarHelper(1, (progressBarHelper.Current >= 90) ? progressBarHelper.Maximum : 90))
            {
                // A null Scenario parameter is forwarded as is; the loops of the methodic paths
                // treat a null scenario as meaning every scenario.
                CQuery scenarioRiskQuery = new CQuery(4120, "Scenario", query.getParameter<IScenario>("Scenario", null));
                scenarioRiskQuery.setParameter("ProgressBarHelper", helperForCalculationVelbeLiaList);
                scenarioRiskQuery.setParameter("IsOpenCvSharpExternDLLOneShow", query.getParameter<bool>("IsOpenCvSharpExternDLLOneShow", false));
                scenarioRiskQuery.setParameter("NeedUpdateMaxVisibilityDistanceFromFDSDevice", query.getParameter<bool>("NeedUpdateMaxVisibilityDistanceFromFDSDevice", false));
                scenarioRiskQuery.setParameter("OverrideFDSDeviceData", query.getParameter<List<OverrideFDSDeviceData>>("OverrideFDSDeviceData", null));
                MessageBus.sendQuery(scenarioRiskQuery);
                // The flag is copied back from the 4120 query after its handler ran, so the caller
                // of 4118 sees any change that handler made.
                query.setParameter("IsOpenCvSharpExternDLLOneShow", scenarioRiskQuery.getParameter<bool>("IsOpenCvSharpExternDLLOneShow", false));
            }


            using (ProgressBarHelper helperForCalculationRisk = progressBarHelper.CreateSubProgressBarHelper(1))
            {
                // Methodic values other than these three leave every risk value untouched.
                CalculationMethodic methodic = _calculation.getCalculationMethodic();
                if (methodic == CalculationMethodic.CommonBuilding)
                {
                    calculateRiskForCommonBuildings(query, helperForCalculationRisk);
                }
                else if (methodic == CalculationMethodic.IndustrialBuilding)
                {
                    calculateRiskForIndustrialBuildings(query, helperForCalculationRisk);
                }
                else if (methodic == CalculationMethodic.F11)
                {
                    calculateRiskBuildingsF11(query, helperForCalculationRisk);
                }
            }

            // When the query carries ImportDataName the selected element is not recalculated and
            // no UI refresh is posted.
            if(!query.isParameterExists("ImportDataName"))
            {
                IEvacuationStartTimeDetect element = _model.Cursor.Object as IEvacuationStartTimeDetect;

                if (element != null)
                {
                    if (element != null)
                    {
                        // Recomputed after the risk values above are written; the two main-thread
                        // messages then refresh the property view and re-announce the selected
                        // element.
                        element.CalculateTimeReachThresholdValue();

                        MessageBus.sendMessageInMainThread(
                            (int)MessageCode.UPDATE_PROPERTY_VIEW,
                            this);

                        MessageBus.sendMessageInMainThread((int)MessageCode.CURSOR_CHANGED,
                            element);
                    }

                }
            }
            

            

        }

        /// <summary>
        /// Common-building path. Sends 4112 with the progress bar and 4116, optionally 4145,
        /// recalculates the selected scenario or all of them, then stores in Calculation.Q the
        /// largest of the IndividualRisk of scenarios outside fire-door composites and the Q of
        /// each composite. Scenarios that were not recalculated contribute their stored
        /// IndividualRisk.
        /// </summary>
        private void calculateRiskForCommonBuildings(IQuery query, ProgressBarHelper progressBarHelper)
        {
            using (progressBarHelper.CreateSubProgressBarHelper(2))
            {
                CQuery blockTimeQuery = new CQuery(4112);
                blockTimeQuery.setParameter("ProgressBarHelper", progressBarHelper);
                MessageBus.sendQuery(blockTimeQuery);

                MessageBus.sendQuery(new CQuery(4116));

                IScenario scenario = query.getParameter<IScenario>("Scenario", null);

                // NaN marks no value yet; the first candidate replaces it and later ones replace
                // it only when larger. A NaN candidate after that never wins, because comparisons
                // with NaN are false.
                double Q = double.NaN;

                // Scenarios listed by any fire-door composite are collected once each; their own
                // IndividualRisk is left out of Q and the composite's Q is used instead.
                var fireDoorsCompositeScenarios = _model.getObjectsCast<IFireDoorsCompositeScenario>();
                List<IScenario> inFireDoorsCompositeScenarios = new List<IScenario>();

                foreach (var fireDoorsCompositeScenario in fireDoorsCompositeScenarios)
                {
                    foreach (var item in fireDoorsCompositeScenario.Scenarios)
                    {
                        if (!inFireDoorsCompositeScenarios.Contains(item))
                        {
                            inFireDoorsCompositeScenarios.Add(item);
                        }
                    }
                }

                var allScenarios = _model.getObjectsCast<IScenario>();

                bool needUpdateRiskField = false;
                // One scenario outside the composites that uses the risk field is enough to send
                // 4145 once for the whole model, before any scenario is recalculated.
                for (int i = 0; i < allScenarios.Count; i++)
                {
                    IScenario s = allScenarios[i];
                    if (!inFireDoorsCompositeScenarios.Contains(s) && s.IsUseRiskField)
                    {
                        needUpdateRiskField = true;
                        break;
                    }
                }
                
                if(needUpdateRiskField)
                {
                    MessageBus.sendQuery(new CQuery(4145));
                }

                // One step per scenario plus one per composite, matching the Step calls in the two
                // loops below.
                using (var helperCalcRiskScenario = progressBarHelper.CreateSubProgressBarHelper(allScenarios.Count + fireDoorsCompositeScenarios.Count))
                {
                    for (int i = 0; i < allScenarios.Count; i++)
                    {
                        IScenario s = allScenarios[i];
                        // With no Scenario parameter every scenario is recalculated; with one,
                        // only that scenario is, though all scenarios still take part in the
                        // maximum.
                        if (scenario == null || scenario == s)
                        {
                            calculateRiskForCommonBuildings(s, query.getParameter<bool>("IsDebugPeopleControl", false));
                        }

                        if (!inFireDoorsCompositeScenarios.Contains(s))
                        {
                            double individualRisk = s.IndividualRisk;
                            // Example: risks 1e-6, NaN and 3e-6 with a composite Q of 2e-6 give Q
                            // = 3e-6.
                            if (double.IsNaN(Q) || individualRisk > Q)
                            {
                                Q = individualRisk;
                            }
                        }

                        helperCalcRiskScenario.Step();
                    }


                    for (int i = 0; i < fireDoorsCompositeScenarios.Count; ++i)
                    {
                        double q = fireDoorsCompositeScenarios[i].Q;
                        if (double.IsNaN(Q) || q > Q)
                        {
                            Q = q;
                        }

                        helperCalcRiskScenario.Step();
                    }

                }
                

                // The result goes to the model's first ICalculation.
                var _calculation = _model.getFirstObject<ICalculation>() as ICalculation;
                    if (_calculation != null)
                    {
                        // Change notification is switched off around the write and back on
                        // afterwards.
                        _calculation.IsChangeNotificationEnabled = false;
                        _calculation.Q = Q;
                        _calculation.IsChangeNotificationEnabled = true;
                    }
                }
        }

        /// <summary>
        /// Recomputes one scenario: first the agent counters, then each calculation point's
        /// evacuation possibility; the smallest non-NaN point value becomes the scenario's
        /// EvacuationPossibility before calculateRiskValue runs. Returns with nothing changed for a
        /// null scenario or when getObjectCast finds no ICalculation for it.
        /// </summary>
        private void calculateRiskForCommonBuildings(IScenario scenario, bool IsDebugPeopleControl)
        {
            if (scenario == null)
                return;

            ICalculation _calculation = scenario.getObjectCast<ICalculation>();
            if (_calculation == null)
                return;

            List<ICalculationPoint> _points = new List<ICalculationPoint>();
            scenario.getAllChildsCast(_points);

            updateEvacuatedPeopleCount(scenario, IsDebugPeopleControl);

            double possibility = double.NaN;

            // Example: points at 0.95, NaN and 0.90 give 0.90. With no points, or only NaN points,
            // possibility stays NaN.
            for (int i = 0; i < _points.Count; i++)
            {
                ICalculationPoint point = _points[i];

                point.updateEvacuationPossibility();

                if (double.IsNaN(point.EvacuationPossibility))
                    continue;

                if (double.IsNaN(possibility) || possibility > point.EvacuationPossibility)
                {
                    possibility = point.EvacuationPossibility;
                }

            }

            // With the risk field in use, the minimum over points is dropped and replaced by the
            // Pe value set by the 4146 handler; if no Pe is set the result is NaN.
            if (scenario.IsUseRiskField && _calculation.getCalculationMethodic() == CalculationMethodic.CommonBuilding)
            {
                CQuery queryGetProbabilityGroupMobility = new CQuery(4146);
                queryGetProbabilityGroupMobility.setParameter("Scenario", scenario);
                MessageBus.sendQuery(queryGetProbabilityGroupMobility);
                possibility = queryGetProbabilityGroupMobility.getParameter<double>("Pe", double.NaN);
            }

            scenario.EvacuationPossibility = possibility;

            scenario.calculateRiskValue();
        }

        /// <summary>
        /// Industrial path. Resets every room's P and every people group's Rm to NaN, lets each
        /// scenario add its share to room P, turns each people distribution into Rm = room P × qnm,
        /// sums those into their groups and stores the largest group Rm in Calculation.Rm. The
        /// resets must come before the scenario loop, because scenarios accumulate into P with +=.
        /// </summary>
        private void calculateRiskForIndustrialBuildings(IQuery query, ProgressBarHelper progressBarHelper)
        {
            int progressBarMaxValue = 3;

            using (ProgressBarHelper helper = progressBarHelper.CreateSubProgressBarHelper(progressBarMaxValue))
            {
                MessageBus.sendQuery(new CQuery(4112,
                    "ProgressBarHelper", helper));
                MessageBus.sendQuery(new CQuery(4116));

                List<IRoom> rooms = _model.getObjectsCast<IRoom>();
                for (int i = 0; i < rooms.Count; i++)
                {
                    IRoom obj = rooms[i];
                    // Change notification is off while the NaN reset is written.
                    obj.IsChangeNotificationEnabled = false;
                    obj.P = double.NaN;
                    obj.IsChangeNotificationEnabled = true;
                }

                List<IPeopleGroup> peopleGroups = _model.getObjectsCast<IPeopleGroup>();
                for (int i = 0; i < peopleGroups.Count; i++)
                {
                    IPeopleGroup obj = peopleGroups[i];
                    obj.IsChangeNotificationEnabled = false;
                    obj.Rm = double.NaN;
                    obj.IsChangeNotificationEnabled = true;
                }

                List<IScenario> scenarios = _model.getObjectsCast<IScenario>();
                // Every scenario is recalculated here; the query's Scenario parameter is not
                // consulted on this path.
                for (int i = 0; i < scenarios.Count; i++)
                {
                    IScenario s = scenarios[i];
                    calculateRiskForIndustrialBuildings(s, query.getParameter<bool>("IsDebugPeopleControl", false));
                }
                progressBarMaxValue--;

                List<IPeopleDistribution> peopleDistributions = _model.getObjectsCast<IPeopleDistribution>();
                HashSet<IPeopleGroup> hashSetPG = new HashSet<IPeopleGroup>();
                for (int i = 0; i < peopleDistributions.Count; i++)
                {
                    IPeopleDistribution obj = peopleDistributions[i];
                    // Distributions not attached to a room are skipped and leave their Rm and
                    // their group untouched.
                    IRoom room = obj.getObjectCast<IRoom>();
                    if (room != null)
                    {
                        //Обработка свойств распределения людей
                        obj.IsChangeNotificationEnabled = false;

                        // A qnm whose magnitude is at or below 1e-323 counts as zero and gives Rm
                        // 0, even when room P is NaN. Otherwise, for example, P = 0.002 and qnm =
                        // 0.5 give Rm = 0.001.
                        if (Math.Abs(obj.qnm) <= 1e-323)
                        {
                            obj.Rm = 0;
                        }
                        else
                        {
                            obj.Rm = room.P * obj.qnm;
                        }

                        obj.IsChangeNotificationEnabled = true;

                        IPeopleGroup group = obj.PeopleGroup;
                        if (group != null)
                        {
                            group.IsChangeNotificationEnabled = false;
                            // The first distribution that reaches a group in this run overwrites
                            // the value left by the reset; later ones add their Rm, skipping NaN.
                            // Example: distributions with Rm 0.001 and 0.0005 in one group give a
                            // group Rm of 0.0015.
                            if (hashSetPG.Add(group) || Double.IsNaN(group.Rm))
                            {
                                group.Rm = obj.Rm;
                            }
                            else if (!double.IsNaN(obj.Rm))
                            {
                                group.Rm += obj.Rm;
                            }
                            group.IsChangeNotificationEnabled = true;
                        }
                    }
                }
                progressBarMaxValue--;

                //Считаем риск здания
                double Q = double.NaN;
                // The largest group Rm wins; a group still at NaN is passed over unless Q itself
                // is still NaN. With no groups, Rm is written as NaN.
                for (int i = 0; i < peopleGroups.Count; i++)
                {
                    IPeopleGroup p = peopleGroups[i];
                    if (double.IsNaN(Q) || Q < p.Rm)
                    {
                        Q = p.Rm;
                    }
                }

                ICalculation _calculation = _model.getFirstObject<ICalculation>() as ICalculation;
                if (_calculation != null)
                {
                    _calculation.IsChangeNotificationEnabled = false;
                    _calculation.Rm = Q;
                    _calculation.IsChangeNotificationEnabled = true;
                }
            }
        }

        /// <summary>
        /// Adds this scenario's share to the P of each room linked from its scenario rooms. For
        /// every scenario room, Qj is copied from the scenario and Pj = Qj × Lnj, or 0 when Lnj is
        /// NaN. Example: two scenarios with Qj 0.01 and Lnj 0.5 and 0.2 on the same room give P =
        /// 0.005 + 0.002 = 0.007.
        /// </summary>
        private void calculateRiskForIndustrialBuildings(IScenario scenario, bool IsDebugPeopleControl)
        {
            if (scenario == null)
                return;

            List<ICalculationPoint> _points = new List<ICalculationPoint>();
            scenario.getAllChildsCast(_points);

            updateEvacuatedPeopleCount(scenario, IsDebugPeopleControl);

            for (int i = 0; i < _points.Count; i++)
            {
                ICalculationPoint point = _points[i];

                point.updateEvacuationPossibility();
            }

            List<IScenarioRoom> _rooms = new List<IScenarioRoom>();
            scenario.getAllChildsCast(_rooms);

            for (int i = 0; i < _rooms.Count; i++)
            {
                IScenarioRoom scenarioRoom = _rooms[i];

                // The updates run inside the disposable returned by
                // LockObject_IsChangeNotificationEnabled and end when it is disposed; the room's
                // scope is nested inside the scenario room's scope.
                using (scenarioRoom.LockObject_IsChangeNotificationEnabled())
                {
                    scenarioRoom.updateCalculatedProperties();

                    IRoom room = scenarioRoom.LinkedRoom;
                    if (room != null)
                    {
                        using (room.LockObject_IsChangeNotificationEnabled())
                        {
                            //Qj = Qj (от помещения)
                            //Pj = Qj * Lnj

                            double Pj = 0;

                            scenarioRoom.Qj = scenario.Qj;

                            if (double.IsNaN(scenarioRoom.Lnj))
                            {
                                Pj = 0;
                            }
                            else
                            {
                                Pj = scenarioRoom.Qj * scenarioRoom.Lnj;
                            }


                            // NaN means no scenario has written this room in the current run, so
                            // the first share replaces it instead of being added to NaN.
                            if (double.IsNaN(room.P))
                            {
                                room.P = Pj;
                            }
                            else
                            {
                                room.P += Pj;
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// F11 path. Follows the common-building path: 4112 and 4116, optional 4145, recalculation
        /// of the selected or all scenarios, and the maximum of IndividualRisk outside composites
        /// and of composite Q stored in Calculation.Q. It recalculates scenarios with
        /// calculateRiskForBuildingsF11 and advances its five-step sub-bar three times.
        /// </summary>
        private void calculateRiskBuildingsF11(IQuery query, ProgressBarHelper progressBarHelper)
        {
            int progressBarMaxValue = 5;

            using (ProgressBarHelper helper = progressBarHelper.CreateSubProgressBarHelper(progressBarMaxValue))
            {
                MessageBus.sendQuery(new CQuery(4112,
                    "ProgressBarHelper", helper));
                MessageBus.sendQuery(new CQuery(4116));
                
                helper.Step();
                progressBarMaxValue--;

                IScenario scenario = query.getParameter<IScenario>("Scenario", null);

                double Q = double.NaN;

                var fireDoorsCompositeScenarios = _model.getObjectsCast<IFireDoorsCompositeScenario>();
                List<IScenario> inFireDoorsCompositeScenarios = new List<IScenario>();

                foreach (var fireDoorsCompositeScenario in fireDoorsCompositeScenarios)
                {
                    foreach (var item in fireDoorsCompositeScenario.Scenarios)
                    {
                        if (!inFireDoorsCompositeScenarios.Contains(item))
                        {
                            inFireDoorsCompositeScenarios.Add(item);
                        }
                    }
                }

                var allScenarios = _model.getObjectsCast<IScenario>();

                bool needUpdateRiskField = false;
                for (int i = 0; i < allScenarios.Count; i++)
                {
                    IScenario s = allScenarios[i];
                    if(!inFireDoorsCompositeScenarios.Contains(s) && s.IsUseRiskField)
                    {
                        needUpdateRiskField = true;
                        break;
                    }
                }

                if (needUpdateRiskField)
                {
                    MessageBus.sendQuery(new CQuery(4145));
                }

                helper.Step();
                progressBarMaxValue--;

                for (int i = 0; i < allScenarios.Count; i++)
                {
                    IScenario s = allScenarios[i];
                    if (scenario == null || scenario == s)
                    {
                        calculateRiskForBuildingsF11(s, query.getParameter<bool>("IsDebugPeopleControl", false));
                    }

                    // Scenarios inside a fire-door composite are still recalculated above; they
                    // are only left out of the maximum.
                    if (inFireDoorsCompositeScenarios.Contains(s))
                        continue;

                    double individualRisk = s.IndividualRisk;
                    if (double.IsNaN(Q) || individualRisk > Q)
                    {
                        Q = individualRisk;
                    }
                }

                for (int i = 0; i < fireDoorsCompositeScenarios.Count; ++i)
                {
                    double q = fireDoorsCompositeScenarios[i].Q;
                    if (double.IsNaN(Q) || q > Q)
                    {
                        Q = q;
                    }
                }

                helper.Step();
                progressBarMaxValue--;

                //Risk buildings
                var _calculation = _model.getFirstObject<ICalculation>() as ICalculation;
                if (_calculation != null)
                {
                    _calculation.IsChangeNotificationEnabled = false;
                    _calculation.Q = Q;
                    _calculation.IsChangeNotificationEnabled = true;
                }
            }
        }

        /// <summary>
        /// Recomputes one F11 scenario. The evacuation possibility comes from agent counts rather
        /// than from point values: 0.999 times the evacuated share of TotalPeopleCount. Returns
        /// with nothing changed for a null scenario or when getObjectCast finds no ICalculation for
        /// it.
        /// </summary>
        private void calculateRiskForBuildingsF11(IScenario scenario, bool IsDebugPeopleControl)
        {
            if (scenario == null)
                return;

            ICalculation _calculation = scenario.getObjectCast<ICalculation>();
            if (_calculation == null)
                return;

            List<ICalculationPoint> _points = new List<ICalculationPoint>();
            scenario.getAllChildsCast(_points);

            updateEvacuatedPeopleCount(scenario, IsDebugPeopleControl);

            for (int i = 0; i < _points.Count; i++)
            {
                ICalculationPoint point = _points[i];

                point.updateEvacuationPossibility();
            }

            double possibility;

            // With the risk field in use, the count from updateEvacuatedPeopleCount is replaced:
            // every agent flag is cleared, 4146 is sent, and the agents its handler flags are
            // counted into NonEvacuatedPeopleCount.
            if (scenario.IsUseRiskField && _calculation.getCalculationMethodic() == CalculationMethodic.F11)
            {
                List<IPFPeople> people = new List<IPFPeople>();
                scenario.getAllChildsCast(people);
                for (int i = 0; i < people.Count; i++)
                {
                    people[i].IsNonEvacuated = false;
                }
                CQuery riskFieldQuery = new CQuery(4146);
                riskFieldQuery.setParameter("Scenario", scenario);
                MessageBus.sendQuery(riskFieldQuery);

                int count = 0;
                for (int i = 0; i < people.Count; i++)
                {
                    if (people[i].IsNonEvacuated)
                        count++;
                }
                scenario.NonEvacuatedPeopleCount = count;

            }

            possibility = double.NaN;
            int totalPeople = scenario.TotalPeopleCount;
            int nonEvacuatedPeople = scenario.NonEvacuatedPeopleCount;
            // Example: 200 agents with 10 non-evacuated give 0.999 × 190 / 200 = 0.94905. With no
            // agents the possibility stays NaN.
            if (totalPeople > 0)
            {
                 possibility = 0.999 * (totalPeople - nonEvacuatedPeople) / totalPeople;
            }
            scenario.EvacuationPossibility = possibility;


            scenario.calculateRiskValueF11();
        }

        /// <summary>
        /// Для всех агентов определяет через какую дверь прошла окружность. Заполняет счетчики в точках и сценарии.
        /// Если окружности не не прошли через дверь точки расчета, то этот человек не эвакуирован 
        /// </summary>
        /// <param name="scenario"></param>
        /// <param name="IsDebugPeopleControl"></param>
        private void updateEvacuatedPeopleCount(IScenario scenario, bool IsDebugPeopleControl)
        {
            if (scenario == null)
                return;

            //Отладка расчета
            Dictionary<string, IObject> dataSourcePeopleControlObj = new Dictionary<string, IObject>();
            CDebugPeopleControl debugPeopleControl = new CDebugPeopleControl();

            //Проверяем наличие файла людей
            string pfFileName = scenario.PfFileName;
            // A blank or missing PF file leaves agent flags and the scenario and point counters as
            // they were, because the resets come after this check.
            if (string.IsNullOrWhiteSpace(pfFileName) || !System.IO.File.Exists(pfFileName))
            {
                return;
            }

            
            
            List<ICalculationPoint> calculationPoints = new List<ICalculationPoint>();
            scenario.getAllChildsCast(calculationPoints);

            //Получаем людей
            List<IPFPeople> people = new List<IPFPeople>();
            scenario.getAllChildsCast(people);
            // TotalPeopleCount is the number of IPFPeople children; after this reset the code
            // below only raises the two non-evacuated counters.
            for (int i = 0; i < people.Count; i++)
            {
                people[i].IsNonEvacuated = false;
            }
            scenario.TotalPeopleCount = people.Count;
            scenario.NonEvacuatedPeopleCount = 0;
            scenario.NonEvacuatedJamPeopleCount = 0;
            
            Dictionary<string, List<ICalculationPoint>> doorIDToCP
                = new Dictionary<string, List<ICalculationPoint>>();

            Dictionary<string, List<IObject>> doorIDToCPLink = new Dictionary<string, List<IObject>>();

            // Builds a map from door id to calculation points. Points with IsGetValuesMethodCalc
            // false are skipped entirely: their counters are not reset and no agent is counted
            // against them. Points without a linked door, or with a blank door id, are reset but
            // never counted.
            for (int i = 0; i < calculationPoints.Count; i++)
            {
                ICalculationPoint cp = calculationPoints[i];

                if (cp.IsGetValuesMethodCalc == false)
                {
                    continue;
                }

                cp.TotalPeopleCount = 0;
                cp.NonEvacuatedPeopleCount = 0;

                if(cp.LinkedDoor != null)
                {
                    string id = cp.LinkedDoor.getId();

                    if(!string.IsNullOrWhiteSpace(id))
                    {
                        if (!doorIDToCP.ContainsKey(id))
                        {
                            List<ICalculationPoint> points = new List<ICalculationPoint>();
                            points.Add(cp);
                            doorIDToCP.Add(id, points);
                        }
                        else
                        {
                            doorIDToCP[id].Add(cp);
                        }

                        // doorIDToCPLink keeps the distinct linked objects per id, so more than
                        // one entry means different objects share the same id.
                        if (!doorIDToCPLink.ContainsKey(id))
                        {
                            doorIDToCPLink.Add(id, new List<IObject>());
                        }
                        if (cp.LinkedDoor != null && doorIDToCPLink[id].IndexOf(cp.LinkedDoor) == -1)
                        {
                            doorIDToCPLink[id].Add(cp.LinkedDoor);
                        }
                    }
                    
                }

                
            }

            // These are warnings only: a door that feeds several points is logged with the point
            // names, and every one of those points is still counted below.
            foreach (var kvp in doorIDToCP)
            {
                if(kvp.Value.Count > 1)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach(var p in kvp.Value)
                    {
                        if(sb.Length > 0)
                        {
                            sb.Append(", ");
                        }
                        sb.Append("\"" + p.getName() + "\"");
                    }


                    string doorName = kvp.Value[0].LinkedDoor.getName();

                    string str = string.Format(LocalizerBus.getL("DoorLinkedSeveralPoints"), "\"" + doorName + "\"", sb.ToString());

                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, "Header:Attention;" + str);
                }
            }

            // Logs the shared id with the number of distinct objects that carry it.
            foreach (var kvp in doorIDToCPLink)
            {
                if (kvp.Value.Count > 1)
                {
                    string str = string.Format("Объект с именем {0} повторяется {1} раз(а)", "\"" + kvp.Key + "\"", kvp.Value.Count);

                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, "Header:Attention;" + str);
                }
            }

            // One entry per agent id, holding that agent's door and region crossings in the order
            // they were found.
            Dictionary<int, List<PeopleDoorRecord>> peopleDoorTable = getPeopleDoorTable(scenario);
            if(peopleDoorTable.Count == 0 && scenario.TotalPeopleCount > 0)
            {
                string str = string.Format(LocalizerBus.getL("MovingPeopleTableNotFound"));
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, str);
            }

            // bAga is true, so the jam test below reads JamTimeMobilityGroup and never JamTime.
            bool bAga = true;
            foreach(var kvp in peopleDoorTable)
            {
                int peopleID = kvp.Key;

                // Table entries whose id matches no IPFPeople child of the scenario are ignored.
                IPFPeople p = people.FirstOrDefault(pe => pe.PFID == peopleID);
                
                if(p != null)
                {
                    // A jam time of 360 or more marks the agent non-evacuated and jammed without
                    // looking at any doors. Example: JamTimeMobilityGroup 400 counts; 359.9 falls
                    // through to the door check.
                    if((bAga ? p.JamTimeMobilityGroup : p.JamTime) >= 360)
                    {
                        scenario.NonEvacuatedPeopleCount++;
                        scenario.NonEvacuatedJamPeopleCount++;
                        p.IsNonEvacuated = true;
                    }
                    else
                    {
                        // The objects built here are kept only in a local dictionary.
                        if (IsDebugPeopleControl)
                        {
                            foreach(var peopleDoorRecord in kvp.Value)
                            {
                                string doorID = peopleDoorRecord.DoorID;
                                IObject obj = null;
                                if (!dataSourcePeopleControlObj.ContainsKey(doorID))
                                {
                                    obj = new CChartDataSourceObject();
                                    obj.initialize();
                                    obj.setName("<null>");
                                    obj.setId(doorID);
                                    dataSourcePeopleControlObj.Add(doorID, obj);
                                }
                                else
                                {
                                    obj = dataSourcePeopleControlObj[doorID];
                                }
                            }
                            
                        }

                        // Only records whose DoorID maps to calculation points take part; the
                        // others are passed over.
                        foreach (var peopleDoorRecord in kvp.Value)
                        {
                            string doorID = peopleDoorRecord.DoorID;
                            if (doorIDToCP.ContainsKey(doorID))
                            {
                                bool bPassedTheDoor = false;
                                foreach(var cp in doorIDToCP[doorID])
                                {
                                    if(cp != null)
                                    {
                                        // The point's limit is 80% of its BlockTime, or of its
                                        // CalculationTime when BlockTime is NaN. Example:
                                        // BlockTime 100 gives a limit of 80, so a crossing at 85
                                        // counts against the point and one at 75 does not. With
                                        // both times NaN the comparison is false and the crossing
                                        // never counts as late.
                                        double pt = peopleDoorRecord.RelativeTime;
                                        double ct = cp.BlockTime;
                                        if (double.IsNaN(ct))
                                        {
                                            ct = cp.CalculationTime;
                                        }
                                        // Raised for every matching crossing, so an agent passing
                                        // the same door twice adds two to the point's total.
                                        cp.TotalPeopleCount++; //положительный рассчет


                                        double tlimit = 0.8 * ct;
                                        if (pt > tlimit)
                                        {
                                            // The point's non-evacuated count rises for each late
                                            // crossing at that point, unlike the scenario count
                                            // below.
                                            cp.NonEvacuatedPeopleCount++;
                                            // The scenario counter rises once for each agent, even
                                            // if a door drives several points.
                                            if (p != null && !p.IsNonEvacuated)
                                            {
                                                scenario.NonEvacuatedPeopleCount++;
                                                p.IsNonEvacuated = true;
                                            }
                                            // Set only by a late crossing; once set, the rest of
                                            // this agent's records are not examined.
                                            bPassedTheDoor = true;
                                        }
                                    }
                                    
                                }

                                if(bPassedTheDoor)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            
            // Reads the text built by the local collector and logs it as a warning when it is not
            // empty.
            string info = debugPeopleControl.GetMessage2();
            if(!string.IsNullOrEmpty(info))
            {
                string message = "Предупреждение! Некоторые агенты проходили через дверь несколько раз. Возможно, это ошибка, проверьте модель Pathfinder." 
                    + Environment.NewLine + info;
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
            }
            
        }

        /// <summary>
        /// Builds agent id to crossing records for a scenario from two sources. From the 4150
        /// position tracks, a change of location name between consecutive positions is matched to
        /// the nearest door joining the two rooms. From each agent's PeopleTravel data, region
        /// entries are appended as records. Returns an empty dictionary for a null scenario or when
        /// 4150 sets no Positions.
        /// </summary>
        private Dictionary<int, List<PeopleDoorRecord>> getPeopleDoorTable(IScenario scenario)
        {
            Dictionary<int, List<PeopleDoorRecord>> dicRecords = new Dictionary<int, List<PeopleDoorRecord>>();

            if (scenario == null)
                return dicRecords;

            
            //Список этажей для определения имен комнат в файле движения людей
            PFNameHelper _pFNameHelper = new PFNameHelper();
            // For file versions 13 and above the helper is given the scenario's floor names before
            // location names are resolved.
            _pFNameHelper.Version = scenario.PFFileVersion;
            if (_pFNameHelper.Version >= 13)
            {
                List<IPFFloor> _floors = new List<IPFFloor>();
                scenario.getAllChildsCast(_floors);
                _floors.ForEach(
                    x =>
                    {
                        _pFNameHelper.SetFloors(_floors.ConvertAll(fl => fl.getName()));
                    }
                    );
            }

            //Получаем список дверей
            List<IPFDoor> doors = new List<IPFDoor>();
            scenario.getAllChildsCast(doors);


            //Получение таблицы прохождения дверей людьми
            CQuery query = new CQuery(4150);
            query.setParameter("Scenario", scenario);
            MessageBus.sendQuery(query);

            List<List<CPFOccupantPosition>> all = query.getParameter<List<List<CPFOccupantPosition>>>("Positions", null);

            if (all == null)
                return dicRecords;

            
            foreach (var item in all)
            {
                // peopleID is taken from the first position of each track; a track with no
                // positions leaves it at -1 and is dropped.
                int peopleID = -1;
                string current = string.Empty;
                string next;
                string currentShort = string.Empty;
                string nextShort = string.Empty;
                List<PeopleDoorRecord> doorRecords = new List<PeopleDoorRecord>();
                for (int i = 0; i < item.Count; ++i)
                {
                    CPFOccupantPosition pos = item[i];
                    if (peopleID < 0)
                    {
                        peopleID = pos.Id;
                    }
                    next = _pFNameHelper.GetName(pos.Location);
                    
                    // The first position only sets current, so crossings are found from the second
                    // position on.
                    if (i == 0)
                    {
                        current = next;
                    }
                    if (current == next)
                    {
                        continue;
                    }


                    IPFDoor lDoor = null;
                    double minLen = double.NaN;
                    double settingMaxDistanceDoorIsPass = 10;
                    // A door qualifies when it links the previous and the new room, in either
                    // order, and lies within 10 of the position where the change was seen; the
                    // nearest qualifying door wins. Example: RoomA, RoomA, RoomB at time 12 with
                    // an A–B door at distance 3 gives one record at time 12.
                    foreach (var d in doors)
                    {
                        string roomName1 = d.LinkedRoomName1;
                        string roomName2 = d.LinkedRoomName2;

                        if (next == roomName1 || next == roomName2)
                        {
                            if (current == roomName1 || current == roomName2)
                            {
                                double len = Math.Sqrt((d.X - pos.X) * (d.X - pos.X) + (d.Y - pos.Y) * (d.Y - pos.Y) + (d.Z - pos.Z) * (d.Z - pos.Z));

                                if (len > settingMaxDistanceDoorIsPass)
                                {
                                    continue;
                                }

                                if (double.IsNaN(minLen) || minLen > len)
                                {
                                    lDoor = d;
                                    minLen = len;
                                }
                            }
                        }
                    }

                    // current moves on even when no door matched, so the next change is measured
                    // from the new room.
                    current = next;


                    if (lDoor != null)
                    {
                        PeopleDoorRecord record = new PeopleDoorRecord();
                        record.DoorID = lDoor.getId();
                        record.DoorName = lDoor.getName();
                        record.PeopleID = pos.Id;
                        record.PeopleName = pos.Name;
                        record.RelativeTime = (double)pos.Time;
                        doorRecords.Add(record);
                    }
                    

                    

                }



                if (peopleID >= 0)
                {
                    
                    
                    
                    // A later track with the same agent id replaces the records of the earlier
                    // one.
                    if (dicRecords.ContainsKey(peopleID))
                    {
                        dicRecords[peopleID] = doorRecords;
                    }
                    else
                    {
                        dicRecords.Add(peopleID, doorRecords);
                    }
                }
            }

            { //Check for exist people in dictionary
                List<IPFPeople> listPeople = new List<IPFPeople>();

                scenario.getAllChildsCast(listPeople);

                // Every IPFPeople child gets an entry, even when its list stays empty.
                foreach (var p in listPeople)
                {
                    List<PeopleDoorRecord> doorRecords = new List<PeopleDoorRecord>();
                    int peopleID = p.PFID;
                    string peopleName = p.PFName;

                    
                    foreach(var t in p.PeopleTravel.PeopleTravelDatas)
                    {
                        // Only travel entries that refer to an IPFRegion become records. The
                        // region id goes into DoorID, so it matches calculation points whose
                        // linked object carries that id.
                        IPFRegion region = t.Object as IPFRegion;

                        if(region != null)
                        {
                            PeopleDoorRecord record = new PeopleDoorRecord();
                            record.DoorID = region.getId();
                            record.DoorName = region.getName();
                            record.PeopleID = peopleID;
                            record.PeopleName = peopleName;
                            record.RelativeTime = t.Time;
                            doorRecords.Add(record);
                        }
                    }

                    

                    // Region records are appended after the track records, not merged by time.
                    if (dicRecords.ContainsKey(peopleID))
                    {
                        dicRecords[peopleID].AddRange(doorRecords);
                    }
                    else
                    {
                        dicRecords.Add(peopleID, doorRecords);
                    }

                }

            }

            return dicRecords;
        }

        /// <summary>
        /// Collects crossing records per point, grouped by agent id in sorted order, for reporting
        /// agents that crossed more than once.
        /// </summary>
        class CDebugPeopleControl
        {
            private Dictionary<IObject, SortedDictionary<int, List<PeopleDoorRecord>>> _data
                = new Dictionary<IObject, SortedDictionary<int, List<PeopleDoorRecord>>>();

            
            /// <summary>
            /// Creates the point and agent buckets on first use; records keep their insertion
            /// order.
            /// </summary>
            public void Add(IObject point, PeopleDoorRecord record)
            {
                if (!_data.ContainsKey(point))
                {
                    _data.Add(point, new SortedDictionary<int, List<PeopleDoorRecord>>());
                }

                SortedDictionary<int, List<PeopleDoorRecord>> dn = _data[point];
                if (!dn.ContainsKey(record.PeopleID))
                {
                    dn.Add(record.PeopleID, new List<PeopleDoorRecord>());
                }
                dn[record.PeopleID].Add(record);
            }

            /// <summary>
            /// One block per point that has any agent with more than one record: the point name,
            /// then for each such agent a line with its id, crossing times and door names chained
            /// with -&gt;. Example: agent 7 crossing D1 at times 5 and 9 gives "id=7 t=5, 9,
            /// D1-&gt;D1-&gt;".
            /// </summary>
            public string GetMessage()
            {
                string ss = string.Empty;
                foreach (var kvp in _data)
                {
                    string dd = string.Empty;
                    foreach (var kvp2 in kvp.Value)
                    {
                        {
                            if (kvp2.Value.Count > 1)
                            {
                                string d1 = string.Empty;
                                string d2 = string.Empty;
                                foreach (var dn in kvp2.Value)
                                {
                                    d1 += string.Format("{0}, ", dn.RelativeTime);
                                    d2 += dn.DoorName + "->";
                                }

                                dd += string.Format("id={0} t={1} {2}\n", kvp2.Key, d1, d2);
                            }

                        }
                    }

                    if (!string.IsNullOrEmpty(dd))
                    {
                        ss += kvp.Key.getName() + "\n" + dd;
                    }
                }

                return ss;
            }

            /// <summary>
            /// Like GetMessage but with no point headers: one line per repeated agent, built from
            /// the agent and door names of its first record and the record count.
            /// </summary>
            public string GetMessage2()
            {
                string ss = string.Empty;
                foreach (var kvp in _data)
                {
                    string dd = string.Empty;
                    foreach (var kvp2 in kvp.Value)
                    {
                        {
                            if (kvp2.Value.Count > 1)
                            {
                                dd += string.Format("Агент \"{0}\" проходил через дверь \"{1}\" {2} раз(а)", kvp2.Value.First().PeopleName, kvp2.Value.First().DoorName, kvp2.Value.Count) + Environment.NewLine;
                            }

                        }
                    }
                    
                    ss += dd;
                }

                return ss;
            }
        }

        
    }
}
