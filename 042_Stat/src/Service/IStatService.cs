using System;
using System.ServiceModel;

namespace Stat.Service
{
    /// <summary>
    /// Contract
    /// </summary>
    [ServiceContract]
    public interface IStatService
    {

        /// <summary>
        /// Проверка связи с сервисом.
        /// </summary>
        /// <param name="value">Отправляемое значение</param>
        [OperationContract]
        int Ping(int value);

        /// <summary>
        /// Отправка информации об аппаратном обеспечении машины.
        /// </summary>
        [OperationContract]
        SendResult SendHardwareInfo(byte[] data, VerInfo verInfo = null);

        /// <summary>
        /// Получение аутентификационной информации
        /// </summary>
        [OperationContract]
        AuthRequest GetAuthRequest();

        /// <summary>
        /// Отправка ВТД
        /// </summary>
        [OperationContract]
        SendResult SendDT(Guid tokenID, DTInfo dt, byte[] data);

        /// <summary>
        /// Отправка ДТС
        /// </summary>
        [OperationContract]
        SendResult SendTD(Guid tokenID, DTInfo dt, byte[] data);
    }
}
