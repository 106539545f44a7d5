/*
 * CalcHelper: the fire-risk formulas of the 2009 method (individual fire risk in public
 * buildings) that riskBaseClasses imports (riskBaseClasses/src/CalcHelperDLL.cs).
 *
 * Times are in seconds: tbl - time until the escape route is blocked by fire hazards,
 * tp - movement (evacuation) time, tne - time before evacuation starts,
 * tsk - duration of a crowd (congestion) on the route.
 * A C# bool return of a DllImport is a 4-byte BOOL, so the conditions return int.
 */
#include <math.h>

#if defined(_WIN32)
#define CALC_EXPORT __declspec(dllexport)
#else
#define CALC_EXPORT __attribute__((visibility("default")))
#endif

/* The evacuation possibility cannot be computed: a time is unknown. */
CALC_EXPORT int ConditionEvacuationPossibility0(double evacuationTime, double calculationBlockTime)
{
    return isnan(evacuationTime) || isnan(calculationBlockTime);
}

/* Pe = 0: the crowd lasts longer than 6 minutes, or movement takes 80 % of tbl or more. */
CALC_EXPORT int ConditionEvacuationPossibility00(double waitingTime, double movingTime, double calculationBlockTime)
{
    return waitingTime > 360.0 || movingTime >= 0.8 * calculationBlockTime;
}

/* Pe = 0.999: start and movement both end within 80 % of tbl. */
CALC_EXPORT int ConditionEvacuationPossibility999(double movingTime, double startEvacuationTime, double calculationBlockTime)
{
    return movingTime + startEvacuationTime <= 0.8 * calculationBlockTime;
}

/* Pe = 0.999 (0.8 tbl - tp) / tne, between the two conditions above. */
CALC_EXPORT double CalcEvacuationPossibility(double calculationBlockTime, double movingTime, double startEvacuationTime)
{
    return 0.999 * (0.8 * calculationBlockTime - movingTime) / startEvacuationTime;
}

/* Buildings of class F1.1: the share of people who get out, Pe = 0.999 (N - n) / N. */
CALC_EXPORT double CalcEvacuationPossibilityF11(double totalPeopleCount, double nonEvacuatedPeopleCount)
{
    return 0.999 * (totalPeopleCount - nonEvacuatedPeopleCount) / totalPeopleCount;
}

/* Individual fire risk of a scenario: Q = Qp (1 - Kap) Ppr (1 - Pe) (1 - Kpz). */
CALC_EXPORT double calculateQ(double qp, double kap, double ppr, double pe, double kpz)
{
    return qp * (1.0 - kap) * ppr * (1.0 - pe) * (1.0 - kpz);
}

/* Fire protection: Kpz = 1 - (1 - Kobn Ksoue)(1 - Kobn Kpdz). */
CALC_EXPORT double calculateKpz(double kobn, double ksoue, double kpdz)
{
    return 1.0 - (1.0 - kobn * ksoue) * (1.0 - kobn * kpdz);
}
