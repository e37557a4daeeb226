using System;
using System.ServiceModel;

namespace KNmRoninBD.ServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRoninWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IRoninWcfService {

        #region AppServer
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRoninWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRoninWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRoninWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRoninWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRoninWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRoninWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AS_Execute", ReplyAction="http://kactus/IKNmRoninWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        #endregion

        #region Login

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRoninWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        #endregion

        #region Utilidades
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/Generic", ReplyAction="http://kactus/IKNmRoninWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        #endregion

        #region Recursos Humanos
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRoninWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRoninWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRoninWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRoninWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        #endregion

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRoninWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRoninWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRoninWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
