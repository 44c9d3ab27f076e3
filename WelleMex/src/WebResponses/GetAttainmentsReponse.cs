/*
 * Holds an array of Attainment records as a response body.
 */
using JalbeVia.Data.Attainments;

namespace WelleMex.WebResponses {
    public class GetAttainmentsReponse {
        public Attainment[] Attainments { get; set; }
    }
}
