/*
 * Supplies the reasons for which a certificate may be issued. Load caches the stored reasons in
 * memory, sorted by name, and DbSetView exposes that cached list as a queryable.
 * GetForEPGUCertificateIssue picks a list of reason names by set type. The Certificate type reads
 * the stored names, each other listed type returns a fixed list of upper-case strings built in
 * code, and a type with no case throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;

using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Common.Interface;

namespace IS.DaldeNia.DAL.Certificate
{
  /// <summary>
  /// Кэширование причин выдачи
  /// </summary>
  public class ReasonIssuedDAO : AbstractDAO<ReasonIssued>, IChacheDAO
  {
    public ReasonIssuedDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    /// <summary>
    /// Replaces the cache with a fresh database read; run it before anything reads DbSetView, and
    /// again to see rows changed since the last call.
    /// </summary>
    public void Load()
    {
      _list = DbSet.OrderBy(x => x.Name).ToList();
    }

    /// <summary>
    /// Returns the reason names for the chosen set type. Only the Certificate case touches the
    /// database. Every case builds a new list on each call, so a caller may change the returned
    /// list without affecting later calls.
    /// </summary>
    public List<String> GetForEPGUCertificateIssue(EPGUCertificateReasonIssuedType type)
    {
      switch(type)
      {
        case EPGUCertificateReasonIssuedType.Certificate:
          // GetAllName reloads the cache first, so this case shows the current rows, ordered by
          // name.
          return GetAllName();
        case EPGUCertificateReasonIssuedType.Category:
          // The literal sets are written in upper case directly, so they match the form the later
          // cases produce with ToUpperInvariant.
          return new List<String> {"ИСТЕК СРОК ДЕЙСТВИЯ УДОСТОВЕРЕНИЯ",
                                   "УДОСТОВЕРЕНИЕ УТРАЧЕНО",
                                   "УДОСТОВЕРЕНИЕ ПРИШЛО В НЕГОДНОСТЬ"};
        case EPGUCertificateReasonIssuedType.TT:
          // Holds the same three reasons as the Category set plus one more; sets overlap, so one
          // reason string can belong to several types.
          return new List<String> {"ИСТЕК СРОК ДЕЙСТВИЯ УДОСТОВЕРЕНИЯ",
                                   "УДОСТОВЕРЕНИЕ УТРАЧЕНО",
                                   "УДОСТОВЕРЕНИЕ ПРИШЛО В НЕГОДНОСТЬ",
                                   "В СВЯЗИ С ОШИБКОЙ ВВОДА ДАННЫХ"};
        case EPGUCertificateReasonIssuedType.Dep31_007:
          return new List<String> {"ИСТЕК СРОК ДЕЙСТВИЯ УДОСТОВЕРЕНИЯ",
                                   "УДОСТОВЕРЕНИЕ УТРАЧЕНО",
                                   "УДОСТОВЕРЕНИЕ ПРИШЛО В НЕГОДНОСТЬ",
                                   "ИСТЕК СРОК ЛИШЕНИЯ СПЕЦИАЛЬНОГО ПРАВА УПРАВЛЕНИЯ САМОХОДНОЙ МАШИНЫ"};
        case EPGUCertificateReasonIssuedType.Dep31_008:
          // Has six entries, four of them shared with the TT set, so a reason string alone does
          // not show which set it came from.
          return new List<String> {"В СВЯЗИ С ОКОНЧАНИЕМ ПОДГОТОВКИ",
                                   "В СВЯЗИ С ОТКРЫТИЕМ КАТЕГОРИЙ",
                                   "ИСТЕК СРОК ДЕЙСТВИЯ УДОСТОВЕРЕНИЯ",
                                   "УДОСТОВЕРЕНИЕ УТРАЧЕНО",
                                   "УДОСТОВЕРЕНИЕ ПРИШЛО В НЕГОДНОСТЬ",
                                   "В СВЯЗИ С ОШИБКОЙ ВВОДА ДАННЫХ"};
        case EPGUCertificateReasonIssuedType.Dublicate:
          // This set and the Temp set use their own wording and share no entry with the sets
          // above, even where the meaning is close.
          return new List<String> { "В СВЯЗИ С ОКОНЧАНИЕМ СРОКА ДЕЙСТВИЯ",
                                   "В СВЯЗИ С УТЕРЕЙ/ПРИШЕДШЕЕ В НЕГОДНОСТЬ",
                                   "ЗАМЕНА ВРЕМЕННОГО УДОСТОВЕРЕНИЯ",
                                   "В СВЯЗИ СО СМЕНОЙ ФАМИЛИИ И/ИЛИ ИМЕНИ И/ИЛИ ОТЧЕСТВА"};
        case EPGUCertificateReasonIssuedType.Temp:
          return new List<String> {"ОКОНЧАНИЕ ПОДГОТОВКИ",
                                   "ОКОНЧАНИЕ СРОКА ДЕЙСТВИЯ УДОСТОВЕРЕНИЯ",
                                   "ОКОНЧАНИЕ СРОКА ЛИШЕНИЯ",
                                   "УТРАТА", 
                                   "ПОСЛЕ САМОПОДГОТОВКИ"};
        case EPGUCertificateReasonIssuedType.Dtt_30_1_ot_09_09_2013:
          // From here on the strings are written in mixed case and passed through
          // ToUpperInvariant, which gives the same upper-case form as the literal sets whatever
          // the current culture.
          return new List<string> { "Самоподготовка".ToUpperInvariant(),
                                    "Прохождение подготовки в образовательном учреждении".ToUpperInvariant()};
        case EPGUCertificateReasonIssuedType.Dtt_30_2_ot_09_09_2013:
          // This is the largest set, with eight entries, and each one is upper-cased again on
          // every call.
          return new List<string> { "Замена удостоверения тракториста-машиниста в связи с окончанием срока действия удостоверения".ToUpperInvariant(),
                                    "Возврат удостоверения тракториста-машиниста в связи с окончанием срока лишения".ToUpperInvariant(), 
                                    "Замена удостоверения тракториста-машиниста в связи с утратой (хищением)".ToUpperInvariant(),
                                    "Замена удостоверения тракториста-машиниста, взамен пришедшего в негодность".ToUpperInvariant(), 
                                    "Замена удостоверения тракториста-машиниста в связи со сменой фамилии, имени, отчества".ToUpperInvariant(), 
                                    "Замена удостоверения тракториста-машиниста в связи с присвоением квалификации в рамках имеющихся категорий".ToUpperInvariant(), 
                                    "Замена удостоверения тракториста-машиниста выданного гражданину РФ, иностранному гражданину или лицу без гражданства в других государствах".ToUpperInvariant(), 
                                    "Замена удостоверения тракториста-машиниста в связи с открытием другой категории или в связи с получением квалификации «тракторист-машинист»".ToUpperInvariant()};
        
        case EPGUCertificateReasonIssuedType.Dtt_30_3_ot_09_09_2013:
          return new List<String> { "В связи со сдачей экзамена и оплатой государственной пошлины за изготовление удостоверения".ToUpperInvariant(), 
                                    "В связи с предъявлением временного удостоверения (для изъятия) и оплатой государственной пошлины за изготовление удостоверения".ToUpperInvariant()};
        case EPGUCertificateReasonIssuedType.Dtt_30_4_ot_09_09_2013:
          return new List<String> { "В связи с утратой (хищением)".ToUpperInvariant(),
                                    "В связи с износом, повреждением (взмен пришедшего в негодность)".ToUpperInvariant()};
        case EPGUCertificateReasonIssuedType.Dtt_30_5_ot_09_09_2013:
          // The last entry is one long string that names several kinds of earlier documents, yet
          // it is a single reason and is not split.
          return new List<String> { "В связи с изменением фамилии, имени или отчества".ToUpperInvariant(),
                                    "В связи прекращением срока действия".ToUpperInvariant(),
                                    "В связи с открытием другой категории или в связи с получением квалификации Тракторист-машинист".ToUpperInvariant(), 
                                    "В связи с имеющимся национальным удочтоверением (удостоверение на право управления самоходными машинами, выданное гражданам РФ, иностранным гражданам и лицам без гражданства в других государствах)".ToUpperInvariant(),
                                    "В связи с присвоением квалификации в рамках имеющихся категорий".ToUpperInvariant(), 
                                    "В связи с имеющимися удостоверениями: - на право управления самоходными машинами, выданные в республиках бывшего СССР до 1 января 1991 г.; -  на право управления самоходными машинами, выданные на территории РФ до 1 января 2000 г.; -удостоверения или иные документы, подтверждающие право на управление машинами с электродвигателем мощностью свыше 4 кВт либо внедорожными автотранспортными средствами, выданные на территории РФ до 14 ноября 2011 г.; - на право управления самоходными машинами, выданные до 18 марта 2014 г. в соответствии с законодательством Украины лицам, приобретшим гражданство РФ в соответствии с Федеральным конституционным законом \"О принятии в Российскую Федерацию Республики Крым и образовании в составе Российской Федерации новых субъектов - Республики Крым и города федерального значения Севастополя\"".ToUpperInvariant()};
        case EPGUCertificateReasonIssuedType.Dh_5_1_ot_09_09__2013:
          return new List<String> { "В связи с уплатой административного штрафа и сдачей теоретического экзамена по Правилам дорожного движения РФ".ToUpperInvariant(),
                                    "В связи с изменением состояния здоровья водителя (подтверждается медсправкой)".ToUpperInvariant()};
        default:
          // Any enum value without a case ends here and throws, so callers never get an empty list
          // for an unknown type.
          throw new Exception("Неизвестный тип набора!");
      }
    }


    protected override IQueryable<ReasonIssued> DbSetView
    {
      get
      {
        // Reads through this property use the in-memory list, so they show the state at the last
        // Load, in name order, and need Load to have run first.
        return _list.AsQueryable();
      }
    }

    public List<String> GetAllName()
    {
      // Loading here means the names come from a fresh database read even if the cache was empty
      // or out of date.
      Load();
      // Keeps only the Name of each entry returned by GetAll.
      return GetAll().Select(x => x.Name).ToList();
    }
  }
}
