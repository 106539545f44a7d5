/*
 * Serves three operation codes for mobility groups: profile colours keyed by profile name, and a
 * list of built-in group records parsed from a tab-separated table embedded in the code. execute
 * routes each query by its operation code, and every result goes back to the caller as a named
 * parameter on the same query. The records path first puts an empty list on the query and then
 * fills that same list in place, so the list must be set before loading starts.
 */
using System;
using System.Collections.Generic;
using telrara.Executors;
using rsk.Objects;
using telrara.Common;

namespace rsk.Executors
{
    public class rskMobilityGroupExecutor : CExecutor
    {
        /// <summary>
        /// The base class is set up first, and then the three codes this executor answers are
        /// registered; these are the same three that execute dispatches on.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(rskOperationCodes.GetMobilityGroupColors);
            addOperationCode(rskOperationCodes.GetMobilityGroupRecords);
            addOperationCode(rskOperationCodes.SaveMobilityGroupRecords);
        }
        public override bool isCreatable()
        {
            return true;
        }
        /// <summary>
        /// A null query, or one whose code matches no case, returns without setting any parameter.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
            {
                return;
            }
            switch (query.OperationCode)
            {
                case rskOperationCodes.GetMobilityGroupColors:
                    getMobilityGroupColors(query);
                    break;
                case rskOperationCodes.SaveMobilityGroupRecords:
                    saveMobilityGroupRecords(query);
                    break;
                case rskOperationCodes.GetMobilityGroupRecords:
                    getMobilityGroupRecords(query);
                    break;
            }

        }

        /// <summary>
        /// The profiles come from the optional "Scenario" parameter when it holds a scenario, and
        /// from every profile in the model otherwise; the result goes in "ProfileColors" as a map
        /// from name to colour.
        /// </summary>
        private void getMobilityGroupColors(IQuery query)
        {
            List<IPFProfile> list;
            var scenario = default(IScenario);
            if (query.isParameterExists("Scenario"))
            {
                scenario = query.getParameter<IScenario>("Scenario");
            }
            // A missing parameter and a null scenario both leave scenario null, so both fall back
            // to the whole model.
            if (scenario != null)
            {
                list = new List<IPFProfile>();
                scenario.getAllChildsCast(list);
            }
            else
            {
                list = _model.getObjectsCast<IPFProfile>();
            }

            var dict = new Dictionary<string, int>();
            // The first profile with a given name wins: for two profiles named "A" with colours 1
            // then 2, the map holds A → 1.
            foreach (var prof in list)
            {
                if (!dict.ContainsKey(prof.PFName))
                {
                    dict.Add(prof.PFName, prof.PFColor);
                }
            }
            query.setParameter("ProfileColors", dict);
        }

        private void saveMobilityGroupRecords(IQuery query)
        {
            
        }

        private void getMobilityGroupRecords(IQuery query)
        {
            var resList = new List<Data.MobilityGroupRecord>();
            // The list is placed on the query before loading because loadDefaultGroups finds it
            // only through this parameter; the caller receives this same instance, now filled.
            query.setParameter("GroupRecords", resList);

            var fPath = CCommonFunctions.getFullFileNameFromCommonApp("Groups.txt");
            loadDefaultGroups(query);
        }
        /// <summary>
        /// Fills the list stored under "GroupRecords" with one record per data row of the table
        /// below, and does nothing if that parameter is null.
        /// </summary>
        private void loadDefaultGroups(IQuery query)
        {
            var resList = query.getParameter<List<Data.MobilityGroupRecord>>("GroupRecords");
            if (resList == null)
            {
                return;
            }
            // Clearing first means a repeat call replaces the rows instead of appending them a
            // second time.
            resList.Clear();
            var strData = @"	f	d	v0	vск гор	vск лест.вниз	vск лест.вверх	vск пандус.вниз	vск пандус.вверх
М0-1 (летн)	0,06	0,2764	1,54	0,488	0,404	0,370	0,404	0,370
М0-1 (зимн)	0,075	0,309	1,54	0,488	0,404	0,370	0,404	0,370
М0-2 (летн)	0,09	0,3385	2	0,741	0,435	0,454	0,435	0,454
М0-2 (зимн)	0,113	0,3785	2	0,741	0,435	0,454	0,435	0,454
М0-3 (летн)	0,1	0,3568	1,67	0,544	0,516	0,387	0,516	0,387
М0-3 (зимн)	0,125	0,3989	1,67	0,544	0,516	0,387	0,516	0,387
М0-4 (летн)	0,09	0,3385	1,56	0,297	0,330	0,193	0,330	0,193
М0-4 (зимн)	0,11	0,3785	1,56	0,297	0,330	0,193	0,330	0,193
М0-5 (летн)	0,121	0,3925	1,52	0,455	0,513	0,296	0,513	0,296
М0-5 (зимн)	0,15	0,4388	1,52	0,455	0,513	0,296	0,513	0,296
М0-6 (летн)	0,127	0,4021	1,16	0,395	0,357	0,256	0,357	0,256
М0-6 (зимн)	0,16	0,4496	1,16	0,395	0,357	0,256	0,357	0,256
М0-7 (летн)	0,121	0,3925	0,75	0,250	0,152	0,180	0,152	0,180
М0-7 (зимн)	0,15	0,4388	0,75	0,250	0,152	0,180	0,152	0,180
М1 пожилые	0,1	0,3568	1,33	0,595	0,550	0,511	0,550	0,511
М1 дошкольники	0,03	0,1954	1	0,158	0,298	0,118	0,298	0,118
М1 глухие	0,125	0,3989	1,37	0,572	0,598	0,369	0,598	0,369
М1 беременные	0,15	0,437	0,94	0,480	0,363	0,321	0,363	0,321
М2 немощные	0,2	0,5046	0,42	0,246	0,218	0,165	0,202	0,135
М2 слепые	0,4	0,7137	0,43	0,252	0,197	0,183	0,197	0,183
Дети с огр.возможностями	0,15	0,437	0,85	0,427	0,249	0,176	0,249	0,176
М3 две опоры	0,3	0,618	0,73	0,499	0,307	0,174	0,307	0,174
М3 одна опора	0,2	0,5046	0,73	0,376	0,238	0,144	0,238	0,144
М4	0,96	1,1056	1	0,477	-	-	0,477	0,329
НМ носилки	0,8	1,0093	1,17	0,994	0,471	0,292	0,471	0,292";

            // Line endings are normalised so that a split on '\n' gives clean rows whether the
            // literal was saved with CRLF or LF.
            var lines = strData.Replace("\r\n", "\n").Split('\n');
            var idx = 0;
            // The first row is the header, and its cells decide which property each column fills,
            // so columns are matched by header text, not by position.
            var header = lines[idx].Split('\t');
            idx++;
            for (; idx < lines.Length; idx++)
            {
                var data = lines[idx].Split('\t');
                var newGroup = new Data.MobilityGroupRecord();
                resList.Add(newGroup);
                // Each cell is first tried as a number; when TryStrToDouble reports failure, the
                // value becomes NaN, so the target property holds NaN rather than 0.
                for (int i = 0; i < header.Length; i++)
                {
                    double val = 0;
                    if (!CCommonFunctions.TryStrToDouble(data[i], out val))
                    {
                        val = double.NaN;
                    }
                    // Header text is compared exactly, so a header that differs in spelling or
                    // spacing falls to default and its column is silently dropped.
                    switch (header[i])
                    {
                        // The first header cell is empty, so the first column is stored as the raw
                        // string in GroupName, and its failed numeric parse is ignored.
                        case "":
                            newGroup.GroupName = data[i];break;
                        case "f":
                            newGroup.Square = val;
                            break;
                        case "d":
                            newGroup.Diameter = val;
                            break;
                        case "v0":
                            newGroup.MaxVelocity = val;
                            break;
                        case "vск гор":
                            newGroup.MinVelocity = val;
                            break;
                        case "vск лест.вниз":
                            newGroup.MinVelocityStairDown = val;
                            break;
                        case "vск лест.вверх":
                            newGroup.MinVelocityStairUp = val;
                            break;
                        case "vск пандус.вниз":
                            newGroup.MinVelocityRampDown = val;
                            break;
                        case "vск пандус.вверх":
                            newGroup.MinVelocityRampUp = val;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
