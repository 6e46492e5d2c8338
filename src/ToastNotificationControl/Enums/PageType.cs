using System;

namespace ToastNotificationControl.Enums
{
    /// <summary>
    /// 当前页面类型
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// Authorization page, shown before a task is prepared or sent. The remaining states follow
        /// in declaration order.
        /// </summary>
        Auth,

        /// <summary>
        /// 准备发送 / 任务获取中
        /// </summary>
        Preparing,

        /// <summary>
        /// 1、正在发送任务
        /// 2、正在获取任务结果
        /// </summary>
        Progress,

        /// <summary>
        /// 取消认证 / 完成所有任务
        /// </summary>
        Finish
    }
}
