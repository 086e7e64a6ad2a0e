using UnityEngine;
using System.Globalization;

public class GlobalConfiguration {

    /// <summary>
    /// O caminho com qual os arquivos da lingua estão localizados na pasta Resources do projeto.
    /// </summary>
    const string LanguageFilesPath = "Languages/";

    /// <summary>
    /// A lingua padrão, caso o player não tenha salvo outra, ou tenha feito algo errado, está é a lingua padrão que será carregada.
    /// </summary>
    const string DefaultLanguage = "en-US";

    /// <summary>
    /// Usuado como prefixo para todas as chaves de qualquer informação salva localmente.
    /// </summary>
    const string SavePrefixWithoutUserService = "t1";



    /// <summary>
    /// Evaluated once when the type is initialized, which gives "t1_SAVEDATE".
    /// </summary>
    public static string LocalSaveDateKey = SavePrefix + "_SAVEDATE";


    /// <summary>
    /// O prefixo dado para as chaves a serem salvas localmente.
    /// </summary>
    public static string SavePrefix { get {   return SavePrefixWithoutUserService;} }

    /// <summary>
    /// O volume padrão.
    /// </summary>
    public const float DefaultMasterAudioVolume = 1.0f;

    /// <summary>
    /// A chave usada para salvar e carregar o volume salvo.
    /// </summary>
    public const string MasterAudioVolumeKey = "userMasterAudioVolume";

    /// <summary>
    /// Construtor privado para impedir instância vazia.
    /// </summary>
    GlobalConfiguration()
    {
        // initialized is static, so building another object resets it and lets Initialize run
        // again.
        initialized = false;
    }

    /// <summary>
    /// O nome do arquivo da lingua do jogo carregada.
    /// </summary>
    public string Language { get; private set; }

    /// <summary>
    /// O volume atual do master audio.
    /// </summary>
    public float MasterAudioVolume { get; private set; }

    /// <summary>
    /// A instancia da classe de configuração.
    /// </summary>
    public static GlobalConfiguration Instance
    {
        get
        {
            // Created on first access and initialized at once, so every caller of Instance sees
            // language and volume already applied.
            if (instance == null)
            {
                instance = new GlobalConfiguration();
                instance.Initialize();
            }

            return instance;
        }
    }

    /// <summary>
    /// Caso o tenha acabado de entrar no game, por exemplo:
    /// Incialize todas as configurações que são comuns a todas as cenas, por exemplo: música de fundo.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
        {
            return;
        }
       
        // Language keeps the device-derived name even when its file is missing and English is
        // loaded instead.
        Language = GetDefaultLanguage();
        SetLanguageFile(Language);
        // A saved volume takes priority over the default. Passing it through SetMasterAudioVolume
        // clamps it to 0..1, applies it and saves it again.
        MasterAudioVolume = PlayerPrefs.HasKey(MasterAudioVolumeKey) ? PlayerPrefs.GetFloat(MasterAudioVolumeKey) : DefaultMasterAudioVolume;
        SetMasterAudioVolume(MasterAudioVolume);

        initialized = true;
    }

    /// <summary>
    /// Retorna qual será a lingua atual quando iniciar o jogo.
    /// </summary>
    public string GetDefaultLanguage()
    {
        SystemLanguage language = Application.systemLanguage;
        // Only Portuguese has its own file. Every other system language falls back to en-US.
        switch(language)
        {
			case SystemLanguage.Portuguese:// Caso o lingua seja portugues, retorna o nome do arquivo na linguagem Portuguse do Brasil na pasta resources
				return "pt-br";
			default: // Caso o aparelho não esteja em nenhuma das língas suportadas, inglês será a escolhida
				return GlobalConfiguration.DefaultLanguage;
        }
    }

    /// <summary>
    /// Altera o Volume do Master, e salva ele localmente
    /// </summary>
    public void SetMasterAudioVolume(float volume)
    {
        // Garante o intervalo do volume
        MasterAudioVolume = Mathf.Clamp(volume, 0.0f, 1.0f);
        // Altera o Master Audio Listener do jogo
        AudioListener.volume = MasterAudioVolume;
        // Salva o volume novo localmente
        PlayerPrefs.SetFloat(MasterAudioVolumeKey, MasterAudioVolume);
    }

    /// <summary>
    /// Carrega o arquivo da lingua para o jogo.
    /// O arquivo que será carrego estar na pasta Languages dentro da pasta Resources do projeto está no padão IETF BCP 47.
	/// Só é realmente carregado caso o arquivo de lingua exista, caso o carregamento falhar o arquivo caira na lingua dfault
    /// IETF BCP 47 - https://en.wikipedia.org/wiki/IETF_language_tag#List_of_common_primary_language_subtags, esse é uma ótima lista do que constuma estar nestes arquivos
    /// </summary>
    public bool SetLanguageFile(string languageName)
    {
        // Returns false whenever the requested file is missing, even though the default was loaded
        // in its place. If en-US is also missing, nothing is loaded.
        if(!LoadLanguageFileToLanguageManager(languageName))
        {
            LoadLanguageFileToLanguageManager(DefaultLanguage);
            return false;
        }

        return true;
    }

    /// <summary>
    /// A logica do load do arquivo de lingua.
    /// </summary>
    private bool LoadLanguageFileToLanguageManager(string languageName)
    {
        // O caminho completo com o nome do arquivo, Langues/nome_do_arquivo
        string fullPathToFile = LanguageFilesPath + languageName;

        TextAsset file = Resources.Load<TextAsset>(fullPathToFile);

        if (file == null)
        {
			return false;
        }

        // The file name is also used as the culture name, so it must be a valid culture identifier
        // or CultureInfo throws.
        LanguageManager.Initialize(file.text, new CultureInfo(languageName));
        return true;
    }

    /// <summary>
    /// A instancia do Singleton
    /// </summary>
    private static GlobalConfiguration instance;

    /// <summary>
    /// O controle do initialize para não chamar quando já foi chamado.
    /// </summary>
    private static bool initialized;
}
