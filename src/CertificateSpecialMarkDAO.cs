/*
 * Keeps certificate special marks in memory and filters them by inspectorate. Load reads every
 * mark with its Inspectorate, sorted by name, into _list; DbSetView then serves that list, so Load
 * must run before any query. Get and GetAllQueryMain both go through GetQuery, which picks marks
 * of one inspectorate, marks whose inspectorate Code is 0, or both, depending on two flags.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery.Certificate;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Common.Interface;

namespace IS.DaldeNia.DAL.Certificate
{
    public class CertificateSpecialMarkDAO : AbstractDAO<CertificateSpecialMark>, IChacheDAO
    {
        public CertificateSpecialMarkDAO(UnitOfWorkBase context) : base(context) {}


        public void Load()
        {
            _list =
                DbSet.Include(x => x.Inspectorate).OrderBy(x => x.Name).ToList();
        }

        protected override IQueryable<CertificateSpecialMark> DbSetView
        {
            get { return _list.AsQueryable(); }
        }

        /// <summary>
        /// Four cases: not main and not centralized gives the inspectorate's own marks plus Code 0
        /// marks; not main and centralized gives Code 0 marks only; main with an inspectorate gives
        /// its own marks only; main without one gives Code 0 marks. The first case reads
        /// inspectorate.Id, so it needs a non-null inspectorate.
        /// </summary>
        private IEnumerable<CertificateSpecialMark> GetQuery(Inspectorate inspectorate, bool isMain,
                                                             bool centralizedAttractionMarkReference)
        {
            IEnumerable<CertificateSpecialMark> query;

            if (!isMain)
            {
                if (!centralizedAttractionMarkReference)
                {
                    query = DbSetView
                        .Where(x => x.Inspectorate.Id == inspectorate.Id || x.Inspectorate.Code == 0)
                        .OrderBy(x => x.Name);
                    
                }
                else
                {
                    query = DbSetView
                        .Where(x => x.Inspectorate.Code == 0)
                        .OrderBy(x => x.Name);
                }
            }
            else
            {
                if (inspectorate != null)
                {
                    query = DbSetView
                        .Where(x => x.Inspectorate.Id == inspectorate.Id)
                        .OrderBy(x => x.Name);
                }
                else
                {
                    query = DbSetView
                        .Where(x => x.Inspectorate.Code == 0)
                        .OrderBy(x => x.Name);
                }
            }

            return query;
        }

        public List<CertificateSpecialMark> Get(Inspectorate inspectorate, bool isMain,
                                                bool centralizedAttractionMarkReference)
        {
            return
                GetQuery(inspectorate, isMain, centralizedAttractionMarkReference).ToList();
        }

        protected override IQueryable<CertificateSpecialMark> GetAllQueryMain(BaseQueryParam param)
        {
            // The check fails fast for any other query parameter type, and the cast below relies
            // on it.
            if (!(param is CertificateSpecialMarkQueryParam))
                throw new Exception("param не является типом CertificateSpecialMarkQueryParam");

            CertificateSpecialMarkQueryParam paramQuery = (CertificateSpecialMarkQueryParam) param;

            // Builds an unattached Inspectorate with only Id and Code set, since GetQuery compares
            // only Id; inspectorate_Id.Value throws when the parameter has no inspectorate.
            var inspectorate = new Inspectorate {Id = paramQuery.inspectorate_Id.Value, Code = paramQuery.InspectorateCode};

            return GetQuery(inspectorate, paramQuery.IsMain, paramQuery.IsCentralizedCertificateSpecialMarkReference).
                AsQueryable();
        }
    }
}
