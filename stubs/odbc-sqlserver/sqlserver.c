/*
 * Stand-in for the Windows ODBC driver "SQL Server" and the SQL servers it browses, which are
 * not to be had on this machine. Registered with unixODBC under the name "SQL Server" by
 * stubs/setup-sql, it answers SQLBrowseConnect as the library's SQLServer class reads it: the
 * server names from the "Servers" setting of its own section in odbcinst.ini, then the databases
 * that a login sees on the MariaDB server of that name, followed by that server's language, as
 * the real driver follows them with the server's languages. It exports only what unixODBC calls
 * for that class.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pwd.h>
#include <unistd.h>
#include <sql.h>
#include <sqlext.h>
#include <odbcinst.h>
#include <mysql.h>

#define SQL_COPT_SS_INTEGRATED_SECURITY 1203
#define SQL_IS_ON 1

/* An environment and a connection alike: only the integrated login is kept. */
typedef struct { int integree; } poignee;

SQLRETURN SQL_API SQLAllocHandle(SQLSMALLINT type, SQLHANDLE entree, SQLHANDLE *sortie)
{
    *sortie = calloc(1, sizeof(poignee));
    return *sortie ? SQL_SUCCESS : SQL_ERROR;
}

SQLRETURN SQL_API SQLFreeHandle(SQLSMALLINT type, SQLHANDLE objet)
{
    free(objet);
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLSetConnectAttr(SQLHDBC connexion, SQLINTEGER attribut, SQLPOINTER valeur,
    SQLINTEGER longueur)
{
    /* The value is a 32-bit SQL_IS_ON or SQL_IS_OFF: only the low half of the pointer counts. */
    if (attribut == SQL_COPT_SS_INTEGRATED_SECURITY)
        ((poignee *)connexion)->integree = (SQLUINTEGER)(uintptr_t)valeur == SQL_IS_ON;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLDisconnect(SQLHDBC connexion)
{
    return SQL_SUCCESS;
}

/* Copies the value of the key cle from "KEY=value;KEY={value};..." into valeur, or "". A value
 * between braces may hold ';', and "}}" in it stands for '}'. */
static void lire_cle(const char *chaine, const char *cle, char *valeur, size_t taille)
{
    size_t n = strlen(cle), l;
    const char *p = chaine;
    while (*p) {
        int trouve = strncasecmp(p, cle, n) == 0 && p[n] == '=';
        p += strcspn(p, "=;");
        if (*p == '=')
            p++;
        l = 0;
        if (*p == '{') {
            for (p++; *p && (*p != '}' || p[1] == '}'); p++) {
                if (*p == '}')
                    p++;
                if (l < taille - 1)
                    valeur[l++] = *p;
            }
            if (*p)
                p++;
        }
        for (; *p && *p != ';'; p++)
            if (l < taille - 1)
                valeur[l++] = *p;
        valeur[l] = '\0';
        if (trouve)
            return;
        if (*p)
            p++;
    }
    *valeur = '\0';
}

/* Joins the first column of what requete gives with ',' into noms; 0 on failure. */
static int lister(MYSQL *mysql, const char *requete, char *noms, size_t taille)
{
    MYSQL_RES *resultat = mysql_query(mysql, requete) == 0 ? mysql_store_result(mysql) : NULL;
    *noms = '\0';
    for (MYSQL_ROW ligne; resultat && (ligne = mysql_fetch_row(resultat)) != NULL; ) {
        if (*noms)
            strncat(noms, ",", taille - strlen(noms) - 1);
        strncat(noms, ligne[0], taille - strlen(noms) - 1);
    }
    if (resultat)
        mysql_free_result(resultat);
    return resultat != NULL;
}

/* Logs in to the MariaDB server and lists the databases that the login sees and the server's
 * language; 0 on failure. */
static int lister_bases(const char *serveur, const char *utilisateur, const char *motPasse,
    char *noms, char *langues, size_t taille)
{
    MYSQL *mysql = mysql_init(NULL);
    int ok = mysql && mysql_real_connect(mysql, serveur, utilisateur, motPasse, NULL, 0, NULL, 0)
        && lister(mysql, "SHOW DATABASES", noms, taille)
        && lister(mysql, "SELECT @@lc_messages", langues, taille);
    if (mysql)
        mysql_close(mysql);
    return ok;
}

SQLRETURN SQL_API SQLBrowseConnect(SQLHDBC connexion, SQLCHAR *entree, SQLSMALLINT longueurEntree,
    SQLCHAR *sortie, SQLSMALLINT tailleSortie, SQLSMALLINT *longueurSortie)
{
    char chaine[2048], serveur[256], utilisateur[256], motPasse[256], noms[2048], langues[2048],
        reponse[8192];
    size_t l = longueurEntree == SQL_NTS ? strlen((char *)entree) : (size_t)longueurEntree;
    if (l >= sizeof(chaine))
        l = sizeof(chaine) - 1;
    memcpy(chaine, entree, l);
    chaine[l] = '\0';
    lire_cle(chaine, "SERVER", serveur, sizeof(serveur));
    lire_cle(chaine, "UID", utilisateur, sizeof(utilisateur));
    lire_cle(chaine, "PWD", motPasse, sizeof(motPasse));

    if (*serveur == '\0') {
        SQLGetPrivateProfileString("SQL Server", "Servers", "", noms, sizeof(noms),
            "ODBCINST.INI");
        snprintf(reponse, sizeof(reponse), "SERVER:Server={%s};UID:Login ID=?;PWD:Password=?;"
            "*APP:AppName=?;*WSID:WorkStation ID=?;", noms);
    } else {
        /* An empty login is the integrated one, when asked for: the operating-system user,
         * through MariaDB's unix_socket. */
        const char *compte = utilisateur, *secret = motPasse;
        if (*utilisateur == '\0') {
            struct passwd *os = ((poignee *)connexion)->integree ? getpwuid(geteuid()) : NULL;
            if (!os)
                return SQL_ERROR;
            compte = os->pw_name;
            secret = NULL;
        }
        if (!lister_bases(serveur, compte, secret, noms, langues, sizeof(noms)))
            return SQL_ERROR;
        snprintf(reponse, sizeof(reponse), "DATABASE:Database={%s};"
            "*LANGUAGE:Language={%s};*APP:AppName=?;*WSID:WorkStation ID=?;", noms, langues);
    }

    /* The whole length is always given back, so a first call with no buffer learns it. */
    l = strlen(reponse);
    if (longueurSortie)
        *longueurSortie = (SQLSMALLINT)l;
    if (sortie && tailleSortie > 0) {
        if (l >= (size_t)tailleSortie)
            l = (size_t)tailleSortie - 1;
        memcpy(sortie, reponse, l);
        sortie[l] = '\0';
    }
    return SQL_NEED_DATA;
}
