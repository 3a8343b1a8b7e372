/*
 * Enumerations used by FileStorage: a ModuleNames name becomes a folder in saved paths, and
 * AppTypes chooses the app subfolder and download URL.
 */
namespace DALMERO.Utility.ValueObject
{
    public enum ModuleNames
    {
        AttendanceManage, CarManage, Common, CusManage, CusVisit, FinanceManage, MessageManage, PowerManage, ProductDelivery, ProductManage, StoreManage, SuperManage, SystemManage, UserManage,AppVersionManage
    }

    public enum AppTypes
    {
        Android, Ios
    }
}
