/*
 * Internal tags for thread procedure shapes, named by parameter count and kinds; values run from
 * zero in declared order up to TP_PROCPARAMS.
 */
namespace Clarion.RTL
{
	internal enum EThreadProcType
	{
		TP_PROC0  ,
		TP_PROC1  ,
		TP_PROC1GR   ,
		TP_PROC2  ,
		TP_PROC2GRSTR   ,
		TP_PROC2STRGR  ,
		TP_PROC2GRGR   ,
		TP_PROC3  ,
		TP_PROC3GRSTRSTR  ,
		TP_PROC3STRGRSTR   ,
		TP_PROC3GRGRSTR  ,
		TP_PROC3STRSTRGR  ,
		TP_PROC3GRSTRGR   ,
		TP_PROC3STRGRGR  ,
		TP_PROC3GRGRGR  ,
		TP_PROCPARAMS
	}
}
