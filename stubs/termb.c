/*
 * 二代身份证读卡器及其驱动 termb.dll 的替身（stand-in），供无读卡器的机器运行与测试。
 * 读卡器所在端口由环境变量 TERMB_PORT 指定（默认 1001，即第一个 USB 口）；
 * 环境变量 TERMB_CARD 指向的文件夹中有 wz.txt 时，视为读卡器上放有卡片：
 * wz.txt 前九行依次为姓名、性别、民族、出生日期、住址、身份证号、签发机关、起始日期、截止日期（GB2312），
 * zp.bmp 为照片，读卡时复制为当前目录下的 ZP.bmp。
 * 编译：gcc -shared -fPIC -o libtermb.so termb.c
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FIELDS 9

static int opened;
static char fields[FIELDS][256];

static const char *card_file(const char *name, char *path, size_t size)
{
    const char *card = getenv("TERMB_CARD");
    if (card == NULL || *card == '\0')
    {
        return NULL;
    }
    snprintf(path, size, "%s/%s", card, name);
    return path;
}

int InitComm(int port)
{
    const char *reader = getenv("TERMB_PORT");
    opened = port == (reader != NULL && *reader != '\0' ? atoi(reader) : 1001);
    return opened;
}

int CloseComm(void)
{
    opened = 0;
    return 1;
}

int Authenticate(void)
{
    char path[4096];
    FILE *f;
    if (!opened || card_file("wz.txt", path, sizeof path) == NULL || (f = fopen(path, "rb")) == NULL)
    {
        return 0;
    }
    fclose(f);
    return 1;
}

int Read_Content(int active)
{
    char path[4096], buffer[4096];
    FILE *in, *out;
    size_t n;
    int i;
    (void)active;
    if (!Authenticate() || (in = fopen(card_file("wz.txt", path, sizeof path), "rb")) == NULL)
    {
        return 0;
    }
    for (i = 0; i < FIELDS && fgets(fields[i], sizeof fields[i], in) != NULL; i++)
    {
        fields[i][strcspn(fields[i], "\r\n")] = '\0';
    }
    fclose(in);
    if (i < FIELDS || (in = fopen(card_file("zp.bmp", path, sizeof path), "rb")) == NULL)
    {
        return 0;
    }
    if ((out = fopen("ZP.bmp", "wb")) == NULL)
    {
        fclose(in);
        return 0;
    }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
    {
        fwrite(buffer, 1, n, out);
    }
    fclose(in);
    fclose(out);
    return 1;
}

static int copy_field(int index, unsigned char *data, int len)
{
    int n = (int)strlen(fields[index]);
    if (n > len)
    {
        n = len;
    }
    memcpy(data, fields[index], n);
    return n;
}

int GetPeopleName(unsigned char *data, int len) { return copy_field(0, data, len); }
int GetPeopleSex(unsigned char *data, int len) { return copy_field(1, data, len); }
int GetPeopleNation(unsigned char *data, int len) { return copy_field(2, data, len); }
int GetPeopleBirthday(unsigned char *data, int len) { return copy_field(3, data, len); }
int GetPeopleAddress(unsigned char *data, int len) { return copy_field(4, data, len); }
int GetPeopleIDCode(unsigned char *data, int len) { return copy_field(5, data, len); }
int GetDepartment(unsigned char *data, int len) { return copy_field(6, data, len); }
int GetStartDate(unsigned char *data, int len) { return copy_field(7, data, len); }
int GetEndDate(unsigned char *data, int len) { return copy_field(8, data, len); }
