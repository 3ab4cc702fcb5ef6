/*
 * Result codes and the callback type shared by every store backend; IapEventArgs treats Ok and
 * ItemAlreadyOwned as success.
 */
using System;

namespace ralnoBex.InAppPurchases
{
    /// <summary>
    /// sender is the manager that answered; args carries the code, the message and any products.
    /// </summary>
    public delegate void IapEventHandler( object sender, IapEventArgs args );

    public enum IapResultCodes
    {
        None,                       //Результат не возвращен
        Ok,                         //Церемония прошла успешно
        Cancelled,                  //Операция отменена пользователем
        Failed,                     //Операция завершилась с ошибкой
        NotSupported,               //Операция не поддерживается на данном устройстве
        ServiceUnavailabe,          //Внутренняя ошибка магазина
        ItemUnavailable,            //Товар не доступен для продажи
        ItemAlreadyOwned,           //Запрошенный товар уже приобретен
        VerificationFailed,         //Не удалось проверить покупку
        /// <summary>
        /// PurchaseProduct returns this before any native call when the backend reports that
        /// payments are off.
        /// </summary>
        CannotMakePayment,          //Отсутствует возможность сделать покупку
        UnknownException,           //Прочие исключения и ошибки
        InvalidOperationException,  //Ошибки связанные с порядком вызова команд
        BadRequestException,        //Некорректный запрос
    }
}
